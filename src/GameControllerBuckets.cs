/*
 * Sets up a sorting scene: three shape types are picked, nine copies are placed on reference spots
 * and shuffled, and each copy lists its type's bucket as its fitting snap point. When a shape
 * reaches a hole, shapePutToHole swings it along an arc, sinks it, removes it from the shared
 * shapes list and messages the bucket. Emptying that list opens a trapdoor, which the caterpillar
 * then walks to. A camera pan and an optional walk-in run alongside the setup.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class GameControllerBuckets : MonoBehaviour
{
	public float balloonScale = 1;

	public int initBalloonAmount;

	public CaterpillarAI caterpillarScript;
	public bool initWalkIn = true;
	
	public GameObject[] shapePrefabs;
	public Material[] labelMaterials;
	public GameObject[] snapPoints;
	public Texture2D[] shapeTextures;

	public Transform[] refTransforms;
	public Renderer[] labelRenderers;
	public List<GameObject> shapes;
	public GameObject lidPrefab;
	
	public virtual void  Start()
	{
		if (initWalkIn)
			StartCoroutine(caterpillarScript.walkIn(0.2f));
		
		StartCoroutine(cameraPanIn());
		
		// Three prefab indices: rnd[i] chooses both the label on bucket i and the three copies
		// that fit snapPoints[i].
		var rnd = RandomExtras.PickNumbers(0, shapePrefabs.Length, 3);
		var i = 0;
		
		shapes = new List<GameObject>();
		
		// Textures cycle from a random start, e.g. start 2 with 4 textures gives 2,3,0,1,2...
		// across the nine shapes.
		var texIndex = UnityEngine.Random.Range(0, shapeTextures.Length);
		for (i = 0; i < 3; i++) {
			// label material
			labelRenderers[i].material = labelMaterials[rnd[i]];
			for (var j = 0; j < 3; j++) {
				var shape = (GameObject) Instantiate(shapePrefabs[rnd[i]]);
				// Spots are grouped in threes, e.g. i=1, j=2 uses refTransforms[5].
				shape.transform.position = refTransforms[i * 3 + j].position + Vector3.up * shape.transform.position.y; // keep transform center pivot height
				shape.transform.Rotate(Vector3.back, UnityEngine.Random.Range(-20f, 20f));
				var dragScript = (DragObject) shape.GetComponent(typeof(DragObject));
				dragScript.availableSnapPoints.AddRange( snapPoints );
				// Any snap point is a candidate, but only the matching bucket is added as fitting.
				dragScript.fittingSnapPoints.Add(snapPoints[i]);
				dragScript.alignRotation = false;
				
				dragScript.screenSnapScale = 0.15F;
				dragScript.snapOffset = Vector3.up * 1F;
				dragScript.extraSnapAbove = 2F;
				
				shape.renderer.material.mainTexture = shapeTextures[texIndex%shapeTextures.Length];
				shapes.Add(shape);
				texIndex++;
			}
		}
		
		// Swaps each shape's position with a randomly chosen one, possibly itself, so the types
		// end up mixed across the nine spots.
		foreach (GameObject shape in shapes) {
			var oldPos = shape.transform.position;
			var rndIndex = UnityEngine.Random.Range(0, shapes.Count);
			shape.transform.position = shapes[rndIndex].transform.position;
			shapes[rndIndex].transform.position = oldPos;
		}
		
		caterpillarScript.addBalloons(initBalloonAmount, balloonScale);
	}
	
	public virtual IEnumerator shapePutToHole(ShapeAndHole shapeAndHole)
	{
		// The aim point is the bucket's x and z, one unit above the hole's height.
		var targetPos = shapeAndHole.hole.transform.parent.position + Vector3.up * (shapeAndHole.hole.transform.position.y+1);
		var dragPos = shapeAndHole.shape.transform.position;
		
		// let's put the shape to the hole (like we're always dropping it from above)
		
		var dir3D = dragPos - targetPos;
		// Flattens the offset into a plane, with horizontal distance as x and height as y.
		var dir2D = new Vector2(Mathf.Sqrt(dir3D.x*dir3D.x + dir3D.z*dir3D.z), dir3D.y);
		var normal2D = new Vector2(-dir2D.y, dir2D.x);
		
		// The perpendicular bisector of origin-to-drag meets the horizontal axis at a point
		// equally far from both ends, which is used as the arc pivot.
		var xPoint2D = (Vector2) IntersectTest.GetCrossingPoint(Vector2.zero, Vector2.right, dir2D * 0.5f, normal2D);
		var xPoint2DNormalizedX = xPoint2D.x/dir2D.x;
		// Maps the 2D pivot back along the horizontal direction and places it one unit below
		// targetPos.
		var xPoint3D = new Vector3(dir3D.x*xPoint2DNormalizedX, -1, dir3D.z*xPoint2DNormalizedX);
		
		var time = Time.deltaTime;
		// Longer drags take longer, e.g. 10 units gives 0.5 s.
		var duration = dir3D.magnitude * 0.05F;
		
		var startVector = (dragPos - (targetPos + xPoint3D));
		var targetVector = (targetPos - (targetPos + xPoint3D));
		var angle = Vector3.Angle(startVector, targetVector);
		
		while (time < duration) {
			var t = time/duration;
			// Slerp turns the offset about the pivot, so the shape swings along an arc onto the
			// aim point.
			shapeAndHole.shape.transform.position = targetPos + xPoint3D + Vector3.Slerp( startVector, targetVector, t );
			time += Time.deltaTime;
			yield return null;
		}
		
		// then shrink to 0 very quickly
		duration = 0.2F;
		time = Time.deltaTime;
		
		var startYPos = shapeAndHole.shape.transform.position.y;
		while (time < duration) {
			// Moves y linearly from where the arc ended, with -2.5 as the change over 0.2 s; x and
			// z stay fixed.
			var pos = shapeAndHole.shape.transform.position; pos.y = Tween.Linear(time, startYPos , -2.5F, duration);
			shapeAndHole.shape.transform.position = pos;
			time += Time.deltaTime;
			yield return null;
		}
		
		// Removing before the count check makes the last delivered shape the one that opens the
		// trapdoor, at its own bucket.
		shapes.Remove(shapeAndHole.shape);
		Destroy(shapeAndHole.shape);
		shapeAndHole.hole.transform.parent.SendMessage("shapeThrownIn");
		
		if (shapes.Count < 1) {
			// spawn trapdoor
			StartCoroutine(makeTrapDoor(shapeAndHole.hole.transform.parent.position));
		}
	}
	
	public virtual IEnumerator makeTrapDoor(Vector3 targetPos)
	{
		var lidObject = (GameObject) Instantiate(lidPrefab);
		lidObject.transform.position = targetPos;
		
		var lidJoint = lidObject.transform.Find("Joint");
		
		var time = 0F;
		var duration = 1.0F;
		
		// Only the x angle changes: after a three-second wait, the lid swings open by 120 degrees
		// with a bounce over one second.
		var startEulerAngles = new Vector3(0, 30.809F, 0);
		var targetEulerAngles = new Vector3(120, 30.809F, 0);
		
		yield return new WaitForSeconds(3);
		AudioManager.Instance.PlayOneShot("sfx/trapdoor", 1F);
		
		while (time < duration) {
			lidJoint.eulerAngles = Tween.BounceOut(time, startEulerAngles, targetEulerAngles-startEulerAngles, duration);
			time += Time.deltaTime;
			yield return null;
		}
		
		// we're at the trapdoor, W00t
		StartCoroutine(caterpillarScript.goToHole(targetPos, 1.0F));
	}
	
	public virtual IEnumerator cameraPanIn()
	{
		var cameraTransform = Camera.main.transform;
		var time = 0F;
		var duration = 4.0F;
		
		// Starts six units to the left and eases back to the placed position over four seconds.
		var startPos = cameraTransform.position - Vector3.right*6;
		var targetPos = cameraTransform.position;
		
		while (time < duration) {
			cameraTransform.position = Tween.QuadInOut(time, startPos, targetPos-startPos, duration);
			time += Time.deltaTime;
			yield return null;
		}
		
		// The loop stops before t reaches 1, so this snaps the camera to the exact position.
		cameraTransform.position = targetPos;
	}
}
