/*
 * Sets up and runs a bridge level. Start starts the pan-in, sets every MeshSwitch in the scene to
 * one shared variant and places a random fruit. Each shapePutToHole call seats one shape in its
 * hole and closes that hole to every drag shape. The static fields keep their values across level
 * loads, so consecutive loads step through the mesh variants.
 */
using UnityEngine;
using System.Collections;

public class GameControllerBridge : MonoBehaviour {

	public bool initWalkIn = true;
	public CaterpillarAI caterpillarScript;
	public GameObject[] dragShapes, allShapes;
	public Transform fruitPos;
	public GameObject[] fruitPrefabs;
	private int shapeCounter = 0;

	public static int cyclesCount = 0;
	public static int randomMeshIndex = -1;

	public void Start(){
		if(initWalkIn) StartCoroutine(caterpillarScript.walkIn(0.2f));
		StartCoroutine(cameraPanIn());
		MeshSwitch[] meshSwitches = (MeshSwitch[])FindObjectsOfType(typeof(MeshSwitch));
		Debug.LogWarning("randomMeshIndex before: " + randomMeshIndex);
		// -1 means no variant is chosen yet, so a fresh start index from 0 to 2 is picked.
		if( randomMeshIndex == -1 ) randomMeshIndex = Random.Range(0, 3);
		Debug.LogWarning("randomMeshIndex after: " + randomMeshIndex);
		foreach(MeshSwitch ms in meshSwitches) ms.switchMesh( randomMeshIndex % 3);
		GameObject fruit = Instantiate(fruitPrefabs[Random.Range(0, fruitPrefabs.Length)]);
		fruit.transform.position = fruitPos.position;
		// Example: if 1 is picked, loads use 1, 2, then 3 % 3 = 0; the third load pushes
		// cyclesCount to 3 and resets to -1, so the fourth load picks again.
		randomMeshIndex++;
		cyclesCount++;
		if( cyclesCount > 2 ) {
			randomMeshIndex = -1;
			cyclesCount = 0;
		}
	}

	public void shapePutToHole(ShapeAndHole shapeAndHole){
		shapeAndHole.shape.transform.position = shapeAndHole.hole.transform.position;
		shapeAndHole.shape.transform.rotation = shapeAndHole.hole.transform.rotation;
		Transform shadow = shapeAndHole.shape.transform.Find("Shadow");
		shadow.gameObject.SetActive(true);
		shadow.SetParent(null);

		// Sinks the shape 0.143 below the hole's height.
		float targetY = shapeAndHole.hole.transform.position.y - 0.143f;
		Vector3 newPos = shapeAndHole.shape.transform.position;
		newPos.y = targetY;
		shapeAndHole.shape.transform.position = newPos;

		//make the other shapes in that hole go occupied
		DragObject drag = (DragObject)shapeAndHole.shape.GetComponent(typeof(DragObject));
		drag.interactable = false;

		foreach( GameObject shapeOb in dragShapes ){
			DragObject d = (DragObject)shapeOb.GetComponent(typeof(DragObject));
			if( d.availableSnapPoints.Contains(shapeAndHole.hole) ) d.availableSnapPoints.Remove(shapeAndHole.hole);
		}

		//if shapeCounter is at max shapes, caterpillar walks over
		shapeCounter++;
		// The walk starts on the placement that brings the count to dragShapes.Length.
		if( shapeCounter >= dragShapes.Length ) StartCoroutine(caterpillarScript.walkOverBridge());

		AudioManager.Instance.PlayOneShotRandom(AudioManager.Instance.cardboardShapeNotesPaths, 1f);
	}

	public IEnumerator cameraPanIn(){
		Transform cameraTransform = Camera.main.transform;
		float time = 0;
		float duration = 4;
		Vector3 startPos = cameraTransform.position;
		Vector3 targetPos = cameraTransform.position;
		// The camera starts 6 units left of its scene position and eases back over 4 seconds; the
		// final assignment lands it exactly.
		startPos.x -= 6;
		while( time < duration ){
			cameraTransform.position = Tween.QuadInOut(time, startPos, targetPos - startPos, duration);
			time += Time.deltaTime;
			yield return null;
		}
		cameraTransform.position = targetPos;
	}

}
