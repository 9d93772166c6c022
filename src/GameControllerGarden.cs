/*
 * Runs a garden level where each hole takes three shapes before it closes and grows a flower.
 * Static fields keep their values across loads: flowerSpawnIndexes holds an order of flower prefab
 * indexes from RandomExtras.PickNumbers, and flowersSpawned walks through it. shapePutToHole is a
 * coroutine. It counts shapes per hole in holesDictionary, sinks each shape to a depth set by that
 * count and plays one of three rotating sounds. On a hole's third shape it spawns a flower. When
 * that is also the last shape overall, it turns the caterpillar to the camera and loads the next
 * level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameControllerGarden : MonoBehaviour {

	public bool initWalkIn = true;
	public CaterpillarAI caterpillarScript;
	public GameObject[] dragShapes;
	Dictionary<GameObject, int> holesDictionary;
	public List<GameObject> flowerPrefabs;
	private int shapeCounter = 0;

	public static int shapeNoteIndex = 0;
	public static int flowersSpawned = 0;
	public static int[] flowerSpawnIndexes;

	public void Start(){
		if(initWalkIn) StartCoroutine(caterpillarScript.walkIn(0.2f));
		// The index order is rebuilt on the first level, or once as many flowers have spawned as
		// there are prefabs.
		if(flowersSpawned == 0 || flowersSpawned >= flowerPrefabs.Count){
			flowerSpawnIndexes = RandomExtras.PickNumbers(0, flowerPrefabs.Count, flowerPrefabs.Count);
			flowersSpawned = 0;
		}
		string s = "[";
		for (int i = 0; i < flowerSpawnIndexes.Length; i++) s += flowerSpawnIndexes[i] + ", ";
		Debug.Log(s + "]");
		StartCoroutine(cameraPanIn());
		// The grass sound sequence restarts at the first note on each load.
		shapeNoteIndex = 0;
	}

	public IEnumerator shapePutToHole(ShapeAndHole shapeAndHole){
		//make the other shapes in that hole go occupied
		DragObject drag = (DragObject)shapeAndHole.shape.GetComponent(typeof(DragObject));
		drag.interactable = false;
		//if shapeCounter is at max shapes and flowers are all grown spawn flower/s for last hole and trigger caterpillar walking inside the bush
		shapeCounter++;
		// Keeps this call's placement number, because shapeCounter can change while this coroutine
		// is suspended.
		var shapeNumber = shapeCounter;
		//dictionary
		if(holesDictionary == null) holesDictionary = new Dictionary<GameObject, int>();
		if(!holesDictionary.ContainsKey(shapeAndHole.hole)) holesDictionary.Add(shapeAndHole.hole, 0);
		holesDictionary[shapeAndHole.hole]++;
		//remove the hole from all available shapes's availablesnappoints
		if(holesDictionary[shapeAndHole.hole] >= 3){
			foreach( GameObject shapeOb in dragShapes ){
				DragObject d = (DragObject)shapeOb.GetComponent(typeof(DragObject));
				if( d.availableSnapPoints.Contains(shapeAndHole.hole) ) d.availableSnapPoints.Remove(shapeAndHole.hole);
			}
		}
		//flower spawn index
		var flowerAmount = holesDictionary[shapeAndHole.hole];

		shapeAndHole.shape.transform.rotation = shapeAndHole.hole.transform.rotation;
		//lerp to 3 offsets depending on hole count
		float shapeY = shapeAndHole.shape.renderer.bounds.size.y;
		Vector3 holePos = shapeAndHole.hole.transform.position;
		float holeRotY = shapeAndHole.hole.transform.eulerAngles.y;
		// The target is holePos minus (4 - count - 0.3) * shapeY. Counts 1, 2 and 3 give depths of
		// 2.7, 1.7 and 0.7 shape heights, so later shapes rest higher.
		Vector3 lerpTarget = holePos - Vector3.up * shapeY * (4 - holesDictionary[shapeAndHole.hole]) + Vector3.up * shapeY * 0.3f;
		float time = 0;
		var drop = lerpTarget - holePos;
		// The drop lasts one second per world unit fallen; with shapeY = 1, the first shape takes
		// 2.7 s.
		var duration = Mathf.Abs(drop.y);
		if(AudioManager.Instance != null){
			if(shapeNoteIndex == 0) AudioManager.Instance.PlayOneShot("sfx/grassCircle01", 1.0f);
			if(shapeNoteIndex == 1) AudioManager.Instance.PlayOneShot("sfx/grassCircle02", 1.0f);
			if(shapeNoteIndex == 2) AudioManager.Instance.PlayOneShot("sfx/grassCircle03", 1.0f);
		}
		shapeNoteIndex++;
		// This cycles the note index through 0, 1 and 2.
		if(shapeNoteIndex > 2) shapeNoteIndex = 0;

		while(time < duration){
			shapeAndHole.shape.transform.position = Tween.QuadOut(time, holePos, drop, duration);
			time += Time.deltaTime;
			yield return null;
		}
		shapeAndHole.shape.transform.position = lerpTarget;
		if(flowerAmount >= 3){
			//spawn tree @ hole's pos
			GameObject fl = (GameObject)Object.Instantiate(flowerPrefabs[flowerSpawnIndexes[flowersSpawned % flowerSpawnIndexes.Length]]);
			fl.transform.position = shapeAndHole.hole.transform.position;
			// This gives a yaw between 155 and 205 degrees.
			float randomAngle = 180 + Random.Range(-25f, 25f);
			var eulers = fl.transform.eulerAngles;
			eulers.y = randomAngle;
			fl.transform.eulerAngles = eulers;
			flowersSpawned++;
			//lookat to the new flower
			StartCoroutine(caterpillarScript.lookAtObjectOfInterest(fl.transform.position + Vector3.up * 5));
			if(AudioManager.Instance != null) AudioManager.Instance.PlayOneShotRandom(new string[]{"sfx/flowerBloom01", "sfx/flowerBloom02", "sfx/flowerBloom03"}, 0.3f);

			//also lookat camera if last shape
			if(shapeNumber >= dragShapes.Length){
				// This gives time to watch the flower before turning to the camera.
				yield return new WaitForSeconds(3.5f);
				StartCoroutine(caterpillarScript.lookAtObjectOfInterest(Camera.main.transform));
				caterpillarScript.loadNextLevel();
			}
		}
	}

	public IEnumerator cameraPanIn(){
		Transform cameraTransform = Camera.main.transform;
		float time = 0;
		float duration = 4;
		Vector3 startPos = cameraTransform.position;
		Vector3 targetPos = cameraTransform.position;
		startPos.x -= 6;
		while( time < duration ){
			cameraTransform.position = Tween.QuadInOut(time, startPos, targetPos - startPos, duration);
			time += Time.deltaTime;
			yield return null;
		}
		cameraTransform.position = targetPos;
	}

}
