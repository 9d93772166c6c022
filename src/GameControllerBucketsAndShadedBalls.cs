/*
 * Sets up a drag-and-drop sorting scene. Awake derives bucket colors from the static colorIndex,
 * labels each bucket and spawns matching shaded balls at shuffled reference positions, then fills
 * the remaining positions with distractor balls. Start runs the caterpillar walk-in and the camera
 * pan. shapePutToHole arcs a dropped ball into its bucket, removes it from allBalls and notifies
 * the bucket. Only matching balls are added to allBalls, so emptying it starts makeTrapDoor, which
 * opens a lid and sends the caterpillar there.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[Serializable]
public class GameControllerBucketsAndShadedBalls : MonoBehaviour
{
	public float balloonScale = 1;
	public int initBalloonAmount;
	public CaterpillarAI caterpillarScript;
	public bool initWalkIn = true;
	[NonSerialized]
	public static int colorIndex = -1;
	public Texture2D[] labelTextures;
	public Texture2D[] sevenShadesTextures;
	public Texture2D[] distractorTextures;
	public Material[] shadedMaterials;
	public Material distractorMaterial;
	public Transform[] refPosTransforms;
	public GameObject ballPrefab;
	public Renderer[] labelRenderers;
	public GameObject[] snapPoints;
	public List<GameObject> allBalls;
	public Texture2D[] balloonTextures;
	public Balloon[] balloonScript;
	public GameObject lidPrefab;
	
	
	public virtual void Awake()
	{
		// A new index is drawn when none is set or when it falls outside the current shade array.
		if(colorIndex == -1 || colorIndex >= sevenShadesTextures.Length)
		colorIndex = UnityEngine.Random.Range(0, sevenShadesTextures.Length);
		int i = 0;
		int[] chosenColors = new int[labelRenderers.Length];
		for(i = 0; i < labelRenderers.Length; i++)
		{
			// The bucket colors are the shades that follow colorIndex, wrapping around. For
			// example, with 7 shades, colorIndex 5 and three labels, the colors are 6, 0 and 1,
			// and colorIndex itself is never used.
			chosenColors[i] = (i + 1 + colorIndex) % sevenShadesTextures.Length;
		}
		// The positions are shuffled first, so matching and distractor balls land in random
		// places.
		shuffleTransformPositions(refPosTransforms);
		// Splits the positions into one share per bucket plus one spare share for distractors. For
		// example, 12 positions and 3 labels gives 3 balls per bucket, 9 matching balls, and 3
		// positions left over.
		int noOfShapesPickedFromMaterials = refPosTransforms.Length / (labelRenderers.Length + 1);
		for(i = 0; i < labelRenderers.Length; i++)
		{
			int[] shapeIndices = RandomExtras.PickNumbers(0, shadedMaterials.Length, noOfShapesPickedFromMaterials);
			labelRenderers[i].material.mainTexture = labelTextures[chosenColors[i]];
			Bucket bucketScript = (labelRenderers[i].gameObject.transform.parent.gameObject.GetComponent(typeof(Bucket))) as Bucket;
			bucketScript.noOfFittingShapes = noOfShapesPickedFromMaterials;
			bucketScript.balloonTexture = balloonTextures[chosenColors[i]];
			balloonScript[i].forceTexture = balloonTextures[chosenColors[i]];
			int j = 0;
			for(j = 0; j < noOfShapesPickedFromMaterials; j++)
			{
				GameObject newShape = Instantiate(ballPrefab) as GameObject;
				allBalls.Add(newShape);
				// allBalls.Count - 1 is the next unused reference position, since the ball was
				// just added. This only lines up if allBalls starts empty.
				newShape.transform.position = new Vector3(refPosTransforms[allBalls.Count - 1].position.x, newShape.transform.position.y, refPosTransforms[allBalls.Count - 1].position.z);
				// Reading .material after assigning it gives the renderer's own instance, so
				// changing its texture does not alter the shared material.
				newShape.GetComponent<Renderer>().material = shadedMaterials[shapeIndices[j]];
				newShape.GetComponent<Renderer>().material.mainTexture = sevenShadesTextures[chosenColors[i]];
				DragObject dragObject = (newShape.GetComponent(typeof(DragObject)) as DragObject);
				dragObject.availableSnapPoints.AddRange(snapPoints);
				// Only the snap point with the same index fits, so snapPoints must be ordered like
				// labelRenderers.
				dragObject.fittingSnapPoints.Add(snapPoints[i]);
				dragObject.snapOffset = Vector3.up * 1;
				dragObject.extraSnapAbove = 2f;
				dragObject.screenSnapScale = 0.15f;
			}
		}
		//fill the remaining positions with distractor balls
		for(i = allBalls.Count; i < refPosTransforms.Length; i++)
		{
			GameObject newShape = Instantiate(ballPrefab) as GameObject;
			newShape.transform.position = new Vector3(refPosTransforms[i].position.x, newShape.transform.position.y, refPosTransforms[i].position.z);
			newShape.GetComponent<Renderer>().material = distractorMaterial;
			// Starting from a bucket color forces at least one random draw. The loop repeats until
			// the color matches no bucket, so distractorTextures needs an index outside
			// chosenColors.
			int distractorColorIndex = chosenColors[0];
			while(indexOf(distractorColorIndex, chosenColors) != -1)
				distractorColorIndex = UnityEngine.Random.Range(0, distractorTextures.Length);
			newShape.GetComponent<Renderer>().material.mainTexture = distractorTextures[distractorColorIndex];
			DragObject dragObject = (newShape.GetComponent(typeof(DragObject)) as DragObject);
			dragObject.availableSnapPoints.AddRange(snapPoints);
			dragObject.snapOffset = Vector3.up * 1;
			dragObject.extraSnapAbove = 2f;
			dragObject.screenSnapScale = 0.15f;
		}
	}
	
	public virtual void Start()
	{
		if(initWalkIn)
		StartCoroutine(caterpillarScript.walkIn(0.2f));
		
		StartCoroutine(cameraPanIn());
	}
	
	public virtual IEnumerator shapePutToHole(ShapeAndHole shapeAndHole)
	{
		Vector3 targetPos = shapeAndHole.hole.transform.parent.position + Vector3.up * (shapeAndHole.hole.transform.position.y + 1);
		
		Vector3 dragPos = shapeAndHole.shape.transform.position;
		
		
		Vector3 dir3D = dragPos - targetPos;
		
		// Flattens the offset into a vertical plane: x is the horizontal distance and y is the
		// height difference.
		Vector2 dir2D = new Vector2(Mathf.Sqrt(dir3D.x * dir3D.x + dir3D.z * dir3D.z), dir3D.y);
		Vector2 normal2D = new Vector2(-dir2D.y,dir2D.x);

		// Where the perpendicular bisector of the target-to-ball segment meets the horizontal
		// axis. This point is equally far from both ends and serves as the pivot of the arc.
		Vector2 xPoint2D = IntersectTest.GetCrossingPoint(Vector2.zero,Vector2.right,dir2D * 0.5f,normal2D);

		float xPoint2DNormalizedX = xPoint2D.x / dir2D.x;
		Vector3 xPoint3D = new Vector3(dir3D.x * xPoint2DNormalizedX,-1, dir3D.z  * xPoint2DNormalizedX);
		
		float time = Time.deltaTime;
		// Longer throws take longer, for example 10 units takes 0.5 seconds.
		float duration = dir3D.magnitude * 0.05f;
		
		Vector3 startVector = dragPos - (targetPos + xPoint3D);
		Vector3 targetVector = targetPos - (targetPos + xPoint3D);
		
		float angle = Vector3.Angle(startVector, targetVector);
		
		
		while(time < duration)
		{
			float curveScalar = time / duration;
			// Slerp turns the offset from the pivot, which sweeps the ball along a curve from its
			// drop point to above the hole.
			shapeAndHole.shape.transform.position = (targetPos + xPoint3D) + Vector3.Slerp(startVector, targetVector, curveScalar);
			time += Time.deltaTime;
			yield return null;
		}
		
		time = Time.deltaTime;
		duration = 0.2f;
		float startYPos = shapeAndHole.shape.transform.position.y;
		while(time < duration)
		{
			Vector3 newPos = shapeAndHole.shape.transform.position;
			// After the arc, the ball sinks by 2.5 over 0.2 seconds.
			newPos.y = Tween.Linear(time, startYPos , -2.5f, duration);
			shapeAndHole.shape.transform.position = newPos;
			time += Time.deltaTime;
			yield return null;
		}

		allBalls.Remove(shapeAndHole.shape);
		

		Destroy(shapeAndHole.shape);
		shapeAndHole.hole.transform.parent.SendMessage("shapeThrownIn");
		// Checked after removal, so the ball that empties the list opens the trap door on its own
		// bucket.
		if(allBalls.Count < 1)
			StartCoroutine(makeTrapDoor(shapeAndHole.hole.transform.parent.position));
	}
	public virtual IEnumerator makeTrapDoor(Vector3 targetPos)
	{
		GameObject lid = Instantiate(lidPrefab) as GameObject;
		lid.transform.position = targetPos;
		Transform lidJoint = lid.transform.Find("Joint");
		float time = 0;
		float duration = 1f;
		Vector3 startEulerAngles = new Vector3(0, 30.809f , 0);
		Vector3 targetEulerAngles = new Vector3(120, 30.809f , 0);
		// The lid waits 3 seconds before swinging open.
		yield return new WaitForSeconds(3);
		if(AudioManager.Instance != null)
				AudioManager.Instance.PlayOneShot("sfx/trapdoor", 1f);
		while(time < duration)
		{
			// Swings the joint from 0 to 120 degrees about x, with a bounce at the end.
			lidJoint.eulerAngles = Tween.BounceOut( time, startEulerAngles, targetEulerAngles - startEulerAngles, duration);
			
			time += Time.deltaTime;
			yield return null;
		}
		
		StartCoroutine(caterpillarScript.goToHole(targetPos, 1f));
	}
	
	
	/// <summary>
	/// Linear search returning the first matching index, or -1.
	/// </summary>
	public virtual int indexOf(int n, int[] array)
	{
		int i = 0;
		for(i = 0; i < array.Length; i++)
		if(array[i] == n)
		return i;
		return -1;
	}
	//---camera pan---
	public virtual IEnumerator cameraPanIn()
	{
		Transform cameraTransform = Camera.main.transform;
		float time = 0;
		float duration = 4f;
		// The camera starts 6 units left of its scene position and eases back to it.
		Vector3 startPos = cameraTransform.position - Vector3.right * 6f;
		Vector3 targetPos = cameraTransform.position;
		while(time < duration)
		{
			cameraTransform.position = Tween.QuadInOut( time, startPos, targetPos - startPos, duration);
			time += Time.deltaTime;
			yield return null;
		}
		// Snaps to the exact target, since the loop stops before time reaches the duration.
		cameraTransform.position = targetPos;
	}	
	//^^^^camera pan^^^^
	
	
	public virtual void shuffleTransformPositions(Transform[] transforms)
	{
		// Each position swaps with one at a random index anywhere in the array. The world
		// positions are swapped, not the array entries.
		Vector3 tmp = default(Vector3);
		for(int i = 0; i < transforms.Length; i++)
		{
			tmp = transforms[i].position;
			int r = UnityEngine.Random.Range(0, transforms.Length);
			transforms[i].position = transforms[r].position;
			transforms[r].position = tmp;
		}
	}
}
