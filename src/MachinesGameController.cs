/*
 * Runs a shape-sorting level on two rotating wheels. Start records each wheel's starting z angle,
 * builds a ring of outline holes on each wheel and one draggable shape per hole, and collects both
 * in allHoles and allShapes. ToyTrain reads allShapes in its own Start, so it depends on this
 * Start running first. shapePutToHole seats each matched shape and, while holes remain, turns any
 * wheel whose open holes all sit below minSnapHeight. After the last hole, exitSequence spins the
 * wheels back, opens the door and walks the caterpillar to levelExit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class MachinesGameController : MonoBehaviour { // Controls both the door and the movement of the wheels, also instantiates shapes and outlines
	
	public Transform[] wheelTransforms;
	public Transform door;
	/// <summary>
	/// Each wheel's local z angle at Start; exitSequence eases the wheels back to these and then
	/// sets them exactly.
	/// </summary>
	float[] initRotations;
	CaterpillarAI caterpillarScript;
	public Transform levelExit;
	
	public GameObject[] shapes;
	public GameObject[] outlines;
	public Texture2D[] textures;
	
	/// <summary>
	/// The sum of both counts is how many indexes Start requests: 3 and 5 give 8, with indexes 0-2
	/// used on wheel one and 3-7 on wheel two. A count below 1 makes no holes on that wheel.
	/// </summary>
	public int numberOfShapesOnWheelOne = -1;
	public int numberOfShapesOnWheelTwo = -1;
	public float wheelOneRadius = 2.5f;
	public float wheelTwoRadius = 5.0f;
	
	/// <summary>
	/// Reused by modulo: with 3 points and 5 shapes, shapes 0 and 3 spawn at point 0.
	/// </summary>
	public Transform[] refTransforms;
	/// <summary>
	/// Indexes both shapes and outlines, so the two arrays must hold matching prefabs at the same
	/// positions.
	/// </summary>
	int[] pickedShapeIndexes;
	
	/// <summary>
	/// Scales each shape, its spawn height and its hole; the hole copies the unscaled prefab scale
	/// times this, so the outline matches the enlarged shape.
	/// </summary>
	public float scaleMultiplier = 1.2f;
	
	/// <summary>
	/// Open holes only; shapePutToHole removes each filled one and takes an empty list as level
	/// completion.
	/// </summary>
	List<GameObject> allHoles;
	public List<GameObject> allShapes;
	
	/// <summary>
	/// Serves as each DragObject's floorOffset and as the world height below which a hole counts as
	/// out of reach.
	/// </summary>
	public float minSnapHeight = 0.5f;
	public bool initWalkIn = true;
	
	public float dragDistance = 15.0f;
	
	public NavMeshObstacle levelExitObstacle;
	
	
	
	
	public virtual void Start () {
		
		// Start requires a Projector and a Caterpillar-tagged object with CaterpillarAI in the
		// scene.
		var projector = FindObjectOfType(typeof(Projector)) as Projector;
		projector.enabled = false;
		
		caterpillarScript = (GameObject.FindGameObjectWithTag("Caterpillar").GetComponent(typeof(CaterpillarAI))) as CaterpillarAI;
		if(initWalkIn) caterpillarScript.walkIn();
		
		StartCoroutine(cameraPanIn());
		
		// Initial wheel rotations
		initRotations = new float[wheelTransforms.Length];
		for(var i = 0; i < initRotations.Length; i++) initRotations[i] = wheelTransforms[i].localEulerAngles.z;
		
		// Instatiate trigger areas [ just "holes" in wheels]
		
		pickedShapeIndexes = RandomExtras.PickNumbers(0, shapes.Length, numberOfShapesOnWheelOne + numberOfShapesOnWheelTwo);
		
		GameObject hole = null;
		GameObject shape = null;
		DragObject dScript = null;
		// The texture index starts at random, advances once per shape across both wheels and
		// wraps: with 3 textures starting at 2, shapes get 2, 0, 1, 2.
		var currentTextureIndex = Random.Range(0, textures.Length);
		
		allHoles = new List<GameObject>();
		allShapes = new List<GameObject>();
		
		for(var i = 0; i < numberOfShapesOnWheelOne; i++){
			hole = Instantiate(outlines[pickedShapeIndexes[i]]) as GameObject;
			hole.transform.SetParent(wheelTransforms[0]);
			// Holes are spaced every 360/n degrees with a 22-degree offset on this wheel, so 4
			// shapes sit at 22, 112, 202 and 292 degrees.
			hole.transform.localPosition = Vector3.forward * 0.35f + (Geometry.AngleToVector3Normalized(i*(360.0f/numberOfShapesOnWheelOne)+22, Vector3.back, Vector3.up)*wheelOneRadius);
			hole.transform.localScale = shapes[pickedShapeIndexes[i]].transform.localScale*scaleMultiplier;
			hole.transform.Rotate(0, i*(360.0f/numberOfShapesOnWheelOne) + 180.0f, 0);
			
			hole.tag = "Hole";
			
			allHoles.Add(hole);
			
			shape = Instantiate(shapes[pickedShapeIndexes[i]]) as GameObject;
			
			// Right after Instantiate the shape still has its prefab position, so the prefab's
			// height, scaled, is added above the reference point.
			shape.transform.position = refTransforms[i % refTransforms.Length].position + Vector3.up*shape.transform.position.y*scaleMultiplier;
			shape.transform.localScale = shape.transform.localScale * scaleMultiplier;

			
			shape.renderer.material.mainTexture = textures[currentTextureIndex % textures.Length];
			allShapes.Add(shape);
			dScript = shape.GetComponent(typeof(DragObject)) as DragObject;
			dScript.availableSnapPoints.Add(hole);
			dScript.fittingSnapPoints.Add(hole);
			dScript.floorOffset = minSnapHeight;
			dScript.dragDistFromCamera = dragDistance;
			
			
			currentTextureIndex += 1;
		}
		
		// Wheel two has no 22-degree offset and reads picked indexes and reference points from
		// numberOfShapesOnWheelOne onward.
		for(var i = 0; i < numberOfShapesOnWheelTwo; i++){
			hole = Instantiate(outlines[pickedShapeIndexes[numberOfShapesOnWheelOne + i]]) as GameObject;
			hole.transform.SetParent(wheelTransforms[1]);
			hole.transform.localPosition = Vector3.forward * 0.35f + (Geometry.AngleToVector3Normalized(i*(360.0f/numberOfShapesOnWheelTwo), Vector3.back, Vector3.up)*wheelTwoRadius);
			hole.transform.localScale = shapes[pickedShapeIndexes[numberOfShapesOnWheelOne + i]].transform.localScale*scaleMultiplier;
			hole.transform.Rotate(0, i*(360.0f/numberOfShapesOnWheelTwo) + 180.0f, 0);
			
			hole.tag = "Hole";
			
			allHoles.Add(hole);
			
			shape = Instantiate(shapes[pickedShapeIndexes[numberOfShapesOnWheelOne + i]]) as GameObject;
			
			shape.transform.position = refTransforms[(numberOfShapesOnWheelOne+i) % refTransforms.Length].position + Vector3.up*shape.transform.position.y*scaleMultiplier;
			shape.transform.localScale = shape.transform.localScale*scaleMultiplier;
	
			shape.renderer.material.mainTexture = textures[currentTextureIndex % textures.Length];
			allShapes.Add(shape);
			dScript = shape.GetComponent(typeof(DragObject)) as DragObject;
			dScript.availableSnapPoints.Add(hole);
			dScript.fittingSnapPoints.Add(hole);
			dScript.floorOffset = minSnapHeight;
			dScript.dragDistFromCamera = dragDistance;
			
			currentTextureIndex += 1;
		}
	}
	
	/// <summary>
	/// Parenting the shape to its hole at zero local position and rotation makes it turn with the
	/// wheel from now on.
	/// </summary>
	public virtual void shapePutToHole(ShapeAndHole shapeAndHole) {
		shapeAndHole.shape.transform.SetParent(shapeAndHole.hole.transform);
		shapeAndHole.shape.transform.localPosition = Vector3.zero;
		shapeAndHole.shape.transform.localEulerAngles = Vector3.zero;
		
		shapeAndHole.hole.renderer.enabled = false;
		
		allHoles.Remove(shapeAndHole.hole);
		allShapes.Remove(shapeAndHole.shape);
		
		
		// Per wheel, only direct children still in allHoles are checked, in hierarchy order. One
		// at or above minSnapHeight means no turn is needed; otherwise the last low hole seen is
		// turned up. Wheels without open holes are skipped.
		if(allHoles.Count > 0){
			Transform lastHoleTransform;
			var solutionExists = false;
			
			foreach(Transform wheelTransform in wheelTransforms) {
				lastHoleTransform = null;
				solutionExists = false;
				
				foreach(Transform child in wheelTransform){
					var childGO = child.gameObject;
					if (!allHoles.Contains(childGO)) continue;
					
					if (child.position.y < minSnapHeight) {
						lastHoleTransform = child;
					} else {
						solutionExists = true;
						break;
					}
				}
				
				if (!solutionExists && lastHoleTransform != null) {
					StartCoroutine(adjustWheelRotation(wheelTransform, lastHoleTransform));
				}
			}
		} else { // Level completed
			
			StartCoroutine(caterpillarScript.lookAtObjectOfInterest(shapeAndHole.shape.transform));
			StartCoroutine(exitSequence());
			
		}
		
		AudioManager.Instance.PlayOneShotRandom(new string[3] { "sfx/object_slot1", "sfx/object_slot2", "sfx/object_slot3" }, 1.0f);
	}
	
	public virtual IEnumerator adjustWheelRotation(Transform wheelTransform, Transform lastHoleTransform) {
		Debug.Log("Adjusting Wheel Rotation");
		
		// Rotate to some angle in [45;135] interval
		wheelTransform.SendMessage("stopAllCoroutines");
		
		
		// currAngle is the hole's angle around the wheel in the parent frame (-180 to 180), and
		// angleOffset is its fixed gap to the wheel's z. Tweening the hole angle and adding the
		// offset drives the wheel. Example: wheel 30 and hole at local 200 give currAngle -130 and
		// offset 160. A target of 90 gives a change of -140, leaving the wheel at -110 (250).
		Vector3 dir = Quaternion.Euler(0, 0, wheelTransform.localEulerAngles.z) * new Vector3(lastHoleTransform.localPosition.x, lastHoleTransform.localPosition.y, 0);
		var currAngle = (Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
		var angleOffset = Mathf.DeltaAngle(currAngle, wheelTransform.localEulerAngles.z);
		
		var targetAngle = Random.Range(45.0f, 135.0f);
		var changeInAngle = Mathf.DeltaAngle(currAngle, targetAngle);
		
		var time = Time.deltaTime;
		// 0.01 s per degree, so 140 degrees takes 1.4 s; a zero turn skips the sound and the loop.
		var duration = Mathf.Abs(changeInAngle)*0.01f;
		
		if(AudioManager.Instance != null && duration > 0) AudioManager.Instance.PlayOneShotRandom(new string[3] { "sfx/wheel_turn01", "sfx/wheel_turn02", "sfx/wheel_turn03" }, 1.0f);
		 
		while (time < duration){
			var lerpZ = wheelTransform.localEulerAngles;
			lerpZ.z = Tween.QuadInOut(time, currAngle, changeInAngle, duration) + angleOffset;
			wheelTransform.localEulerAngles = lerpZ;
			
			time += Time.deltaTime;
			
			yield return null;
		}
	}
	
	public virtual IEnumerator exitSequence () {
		Camera.main.SendMessage("enableInput", false);
		CaterpillarAI.currentActivity = "DND";
		
		// stop wheels from spinning
		float[] stoppedWheelRotations = new float[wheelTransforms.Length];
		// Saves each wheel's angle as its tween start, disables its collider and sends it the same
		// stop message as adjustWheelRotation.
		for(var j = 0; j < stoppedWheelRotations.Length; j++) {
			stoppedWheelRotations[j] = wheelTransforms[j].localEulerAngles.z;
			wheelTransforms[j].gameObject.collider.enabled = false;
			wheelTransforms[j].SendMessage("stopAllCoroutines");
		}
		
		if(AudioManager.Instance != null) AudioManager.Instance.PlayOneShot("sfx/shapes_wheel_spin", 1.0f);
		
		var obstacles = FindObjectsOfType(typeof(NavMeshObstacle)) as NavMeshObstacle[];
		foreach(var obstacle in obstacles) obstacle.enabled = false;
		
		// turn wheels back to init rotation
		float[] targetWheelRotations = new float[wheelTransforms.Length];
		
		// The shortest turn home plus one full turn: -360 for even indexes and +360 for odd, so
		// neighbouring wheels spin opposite ways. Stopped at 100 with home at 30 gives -70, so
		// wheel 0 turns -430 and wheel 1 turns 290.
		for(var j = 0; j < targetWheelRotations.Length; j++) targetWheelRotations[j] = Mathf.DeltaAngle(stoppedWheelRotations[j], initRotations[j]) + (j%2 * 2 - 1) * 360.0f; // 360 = "wrongway", (j%2 * 2 - 1 = -1) = "right-way"
		
		var time = Time.deltaTime;
		var duration = 3.0f;
		
		while(time < duration){
			for(var j = 0; j < wheelTransforms.Length; j++) {
				var lerpZ1 = wheelTransforms[j].localEulerAngles;
				lerpZ1.z = Tween.QuadInOut(time, stoppedWheelRotations[j], targetWheelRotations[j], duration);
				wheelTransforms[j].localEulerAngles = lerpZ1;
			}
			time += Time.deltaTime;
			yield return null;
		}
		
		// The last tween step falls short of duration, so each wheel is set to its recorded angle
		// exactly.
		for(var j = 0; j < wheelTransforms.Length; j++) {
			var lerpZ2 = wheelTransforms[j].localEulerAngles;
			lerpZ2.z = initRotations[j];
			wheelTransforms[j].localEulerAngles = lerpZ2;
		}
		// open trapdoor...
		
		
		time = 0;
		duration = 1.0f;
		
		if(AudioManager.Instance != null) AudioManager.Instance.PlayOneShot("sfx/trapdoor", 1.0f);
		
		levelExitObstacle.enabled = false;
		
		while(time < duration){
			var lerpDoorRotation = door.localEulerAngles;
			lerpDoorRotation.y = Tween.QuadInOut(time, 0.0f, 120.0f, duration);
			door.localEulerAngles = lerpDoorRotation;
			time += Time.deltaTime;
			yield return null;
		}
		
		var lerpDoorRotation2 = door.localEulerAngles;
		lerpDoorRotation2.y = 120.0f;
		door.localEulerAngles = lerpDoorRotation2;
			
		// Loading waits until the caterpillar reports arrival or its squared distance is 3 or
		// less, which is about 1.73 units.
		caterpillarScript.walkToPoint(levelExit.position);

		while(!caterpillarScript.walkToDestinationReached && (levelExit.position - caterpillarScript.gameObject.transform.position).sqrMagnitude > 3.0f) yield return null;

		caterpillarScript.loadNextLevel();
	}
	
	/// <summary>
	/// The camera jumps 6 units along negative world x and eases back to its scene position over 4
	/// s.
	/// </summary>
	public virtual IEnumerator cameraPanIn() {
		
		Transform cameraTransform = Camera.main.transform;
		
		float time = 0;
		float duration = 4.0f;
		
		Vector3 startPos = cameraTransform.position - Vector3.right*6;
		Vector3 targetPos = cameraTransform.position;
		
		while(time < duration){
			cameraTransform.position = Tween.QuadInOut(time, startPos, targetPos - startPos, duration);
			time += Time.deltaTime;
			yield return null;
		}
		
		cameraTransform.position = targetPos;
	}
}
