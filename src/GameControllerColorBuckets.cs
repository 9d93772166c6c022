/*
 * Builds a colour-sorting round and runs its animations. Awake gives each bucket label a random
 * colour, avoiding colours shared with the previous round through the static prevColorIndexes. It
 * then spawns, for each bucket, shapes in that colour which snap only to that bucket, plus filler
 * shapes in other colours, and shuffles where they stand. The shapes list ends up holding only the
 * shapes that fit a bucket. shapePutToHole throws a dropped shape in an arc into its bucket,
 * removes it, and opens a trap door once that list is empty, sending the caterpillar there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GameControllerColorBuckets : MonoBehaviour
{
	public float balloonScale = 1f;
	public int initBalloonAmount;

	public CaterpillarAI caterpillarScript;
	public bool initWalkIn = true;
	public List<GameObject> shapes;
	public GameObject[] shapePrefabs;
	public Texture2D[] labelTextures;
	public GameObject[] snapPoints;
	public Texture2D[] shapeTextures;
	public Transform[] refTransforms;
	public Renderer[] labelRenderers;
	public Texture2D[] balloonTextures;
	public Balloon[] balloonScript;
	public GameObject lidPrefab;

	[System.NonSerialized]
	public static List<int> prevColorIndexes;

	private List<int> colorIndexes;

	public void Awake()
	{
		// One prefab index for each reference position, used both for the bucket shapes and the
		// fillers.
		int[] refsIdx = RandomExtras.PickNumbers(0, shapePrefabs.Length, refTransforms.Length);
		string str = "";
		foreach(int i in refsIdx)
			str += i + ", ";
		print(str);
		
		int tryCt = 0;
		shapes = new List<GameObject>();

		// Redraws up to shapeTextures.Length times while any colour repeats one from the previous
		// round; if every draw overlaps, the last one is kept. On the first round prevColorIndexes
		// is null, so the first draw is accepted.
		while((colorIndexes == null || listsContainCommonElements(prevColorIndexes, colorIndexes)) && tryCt < shapeTextures.Length)
		{
			colorIndexes = new List<int>(RandomExtras.PickNumbers(0, shapeTextures.Length, labelRenderers.Length));
			++tryCt;
		}
		prevColorIndexes = colorIndexes;

		// how many shapes per bucket
		int noOfShapesPerBucket = (int)Mathf.Floor(refTransforms.Length/(labelRenderers.Length+1f));

		//fill the buckets level
		for(int i=0;i< labelRenderers.Length;++i)
		{
			labelRenderers[i].material.mainTexture = labelTextures[colorIndexes[i]];
			print("Color: " + colorIndexes[i]);
			
			// The Bucket component sits on the label's parent, and snapPoints, balloonScript and
			// labelRenderers share the same index i.
			Bucket bucket = labelRenderers[i].gameObject.transform.parent.gameObject.GetComponent(typeof(Bucket)) as Bucket;
			bucket.noOfFittingShapes = noOfShapesPerBucket;
			bucket.balloonTexture = balloonTextures[colorIndexes[i]];
			balloonScript[i].forceTexture = balloonTextures[colorIndexes[i]];

			for(int j=0; j < noOfShapesPerBucket;j++)
			{
				// Bucket i uses the contiguous block of positions starting at
				// i*noOfShapesPerBucket.
				GameObject shape = Instantiate(shapePrefabs[refsIdx[i*noOfShapesPerBucket+j]]) as GameObject;
				shape.transform.position = refTransforms[i*noOfShapesPerBucket+j].position + Vector3.up*shape.transform.position.y;
				shape.transform.Rotate(Vector3.back, Random.Range(-20.0f, 20.0f));
				DragObject dragObject = shape.GetComponent(typeof(DragObject)) as DragObject;
				dragObject.availableSnapPoints.AddRange(snapPoints);
				// All snap points are available for dropping, but only this bucket's point counts
				// as a fit.
				dragObject.fittingSnapPoints.Add(snapPoints[i]);
				dragObject.alignRotation = false;
				dragObject.screenSnapScale = .15f;
				dragObject.snapOffset = Vector3.up*1f;
				dragObject.extraSnapAbove = 2f;
				shape.renderer.material.mainTexture = shapeTextures[colorIndexes[i]];
				shapes.Add(shape);
			}
		}

		//wrong fillers

		for(int i=noOfShapesPerBucket*labelRenderers.Length;i<refTransforms.Length;++i)
		{
			GameObject shape = Instantiate(shapePrefabs[refsIdx[i]]) as GameObject;
			shape.transform.position = refTransforms[i].position + Vector3.up*shape.transform.position.y;
			shape.transform.Rotate(Vector3.back, Random.Range(-20.0f, 20.0f));
			DragObject dragObject = shape.GetComponent(typeof(DragObject)) as DragObject;
			dragObject.availableSnapPoints.AddRange(snapPoints);
			dragObject.alignRotation = false;
			dragObject.screenSnapScale = .15f;
			dragObject.snapOffset = Vector3.up*1f;
			dragObject.extraSnapAbove = 2f;
			
			// Starting at a bucket colour forces at least one random draw, repeated until the
			// colour differs from every bucket's colour.
			int mixCol=colorIndexes[0];
			while(colorIndexes.Contains(mixCol))
				mixCol=Random.Range(0, shapeTextures.Length);

			shape.renderer.material.mainTexture = shapeTextures[mixCol];
			print("Color: " + mixCol);
			shapes.Add(shape);
		}

		//randomize shape positions
		foreach(GameObject shape in shapes)
		{
			Vector3 tempPos = shape.transform.position;
			int randomIndex = Random.Range(0, shapes.Count);
			shape.transform.position = shapes[randomIndex].transform.position;
			shapes[randomIndex].transform.position = tempPos;
		}
		
		//make sure no shapes are on top of a snap point
		List<GameObject> shapesToRemove = new List<GameObject>();
		// Fillers have no fitting snap point and are dropped from shapes, so the list counts only
		// the shapes that must be placed before the trap door opens; removal is done afterwards
		// because the list can't change inside its own foreach.
		foreach(GameObject shape in shapes)
		{
			DragObject dragObject = shape.GetComponent(typeof(DragObject)) as DragObject;
			if(dragObject.fittingSnapPoints.Count == 0)
			{
				shapesToRemove.Add(shape);
			}
		}
		
		foreach(GameObject shape in shapesToRemove)
		{
			shapes.Remove(shape);
		}
		
	}

	// Use this for initialization
	public void Start ()
	{
		if(initWalkIn)
			StartCoroutine(caterpillarScript.walkIn(.2f));

		StartCoroutine(cameraPanIn());

		caterpillarScript.addBalloons(initBalloonAmount,balloonScale);
	}

	public IEnumerator shapePutToHole(ShapeAndHole shapeAndHole)
	{
		//SwingAndThround
		Vector3 targetPos = shapeAndHole.hole.transform.parent.position + Vector3.up*(shapeAndHole.hole.transform.position.y+1);
		Vector3 dragPos = shapeAndHole.shape.transform.position;

		Vector3 dir3D = dragPos - targetPos;
		
		// Flattens the offset into a 2D plane of horizontal distance and height, so the arc can be
		// solved in two dimensions.
		Vector2 dir2D = new Vector2(Mathf.Sqrt(dir3D.x*dir3D.x + dir3D.z*dir3D.z), dir3D.y);
		Vector2 normal2D = new Vector2(-dir2D.y, dir2D.x);

		// Finds where the horizontal line through the target meets the perpendicular bisector of
		// the segment to the drag point, giving a pivot equally far from both.
		Vector2 xPoint2D = IntersectTest.GetCrossingPoint(Vector2.zero, Vector2.right, dir2D*.5f, normal2D);

		float xPoint2DNormalizedX = xPoint2D.x/dir2D.x;
		// Maps the 2D pivot back onto the horizontal drag direction and sets it one unit below the
		// target.
		Vector3 xPoint3D = new Vector3(dir3D.x*xPoint2DNormalizedX, -1, dir3D.z*xPoint2DNormalizedX);

		float time = Time.deltaTime;
		// Longer throws last longer; a 10-unit offset takes 0.5 seconds.
		float duration = dir3D.magnitude*.05f;
		Vector3 startVector = dragPos - (targetPos+xPoint3D);
		Vector3 targetVector = targetPos - (targetPos+xPoint3D);
		float angle = Vector3.Angle(startVector, targetVector);
		
		while(time < duration)
		{
			float t = time/duration;
			// Slerping the two offsets from the pivot moves the shape along a curve instead of a
			// straight line.
			shapeAndHole.shape.transform.position = targetPos + xPoint3D + Vector3.Slerp(startVector, targetVector, t);
			
			time+=Time.deltaTime;
			yield return null;
		}

		time = Time.deltaTime;
		duration = .2f;
		float startYPos = shapeAndHole.shape.transform.position.y;
		while(time < duration)
		{
			Vector3 shapePos = shapeAndHole.shape.transform.position;
			// After the arc, the shape sinks 2.5 units over 0.2 seconds into the bucket.
			shapePos.y = Tween.Linear(time, startYPos, -2.5f, duration);
			shapeAndHole.shape.transform.position = shapePos;

			time+=Time.deltaTime;
			yield return null;
		}
		
		shapes.Remove(shapeAndHole.shape);
		Destroy(shapeAndHole.shape);

		shapeAndHole.hole.transform.parent.SendMessage("shapeThrownIn");

		// Only the last shape to be placed triggers the trap door, at that bucket's position.
		if(shapes.Count < 1)
			StartCoroutine(makeTrapDoor(shapeAndHole.hole.transform.parent.position));
	}

	public IEnumerator makeTrapDoor(Vector3 targetPos)
	{			
		GameObject lid = Instantiate(lidPrefab) as GameObject;
		lid.transform.position = targetPos;
		Transform lidJoint = lid.transform.Find("Joint");
		float time = 0;
		float duration = 1;
		Vector3 startEulerAngles = new Vector3(0, 30.809f, 0);
		Vector3 targetEulerAngles = new Vector3(120, 30.809f, 0);

		// The lid appears at once, but its joint swings open 120 degrees with a bounce only after
		// 3 seconds; the caterpillar sets off after that.
		yield return new WaitForSeconds(3f);
		if(AudioManager.Instance != null)
			AudioManager.Instance.PlayOneShot("sfx/trapdoor", 1f);
		while(time < duration)
		{
			lidJoint.eulerAngles = Tween.BounceOut(time, startEulerAngles, targetEulerAngles-startEulerAngles, duration);
			
			time+=Time.deltaTime;
			yield return null;
		}

		StartCoroutine(caterpillarScript.goToHole(targetPos,1f));

	}
	
	public IEnumerator cameraPanIn()
	{			
		Transform cameraTransform = Camera.main.transform;
		float time = 0;
		float duration = 4;
		// The camera starts 6 units to the left and eases back over 4 seconds; the final
		// assignment covers the frame the loop stops short of.
		Vector3 startPos = cameraTransform.position - Vector3.right*6;
		Vector3 targetPos = cameraTransform.position;
		
		while(time < duration)
		{			
			cameraTransform.position = Tween.QuadInOut(time, startPos, targetPos-startPos, duration);
			
			time+=Time.deltaTime;
			yield return null;
		}
		
		cameraTransform.position = targetPos;
	}

	//checking of list shares common elements or not
	public bool listsContainCommonElements(List<int> listA, List<int> listB)
	{
		// A null first list paired with a non-null second counts as sharing nothing; otherwise
		// every pair is compared and the first match returns true.
		if(listA == null && listB != null)
			return false;
		
		for(int i=0;i<listA.Count;++i)
		{
			for(int j=0;j<listB.Count;++j)
			{
				if(listA[i] == listB[j])
				{
					return true;
				}
			}
		}
		return false;
	}
}
