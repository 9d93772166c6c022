/*
 * Sets up and runs a shape-sorting round. Start spawns holes and draggable shapes from the prefab
 * pools and tags each with shape and color indices through LinkShapesAndHoles. It then fills each
 * shape's DragObject with the holes it may snap to and the holes it fits. When a shape lands in a
 * hole, shapePutToHole removes that pair from the shared holes and shapes lists and, once no holes
 * remain, starts the end chosen by reward. Camera coroutines share camAnimID so that a newer
 * camera animation stops an older one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using System;

[System.Serializable]
public class GameControllerBasics : MonoBehaviour
{
	public Reward reward = Reward.Balloon;
	public float balloonScale = 1f;
	int initBalloonAmount;
	public CaterpillarAI caterpillarScript;
	public bool initWalkIn = true;
	public Texture2D[] shapeTextures;
	public Texture2D[] holeTextures;
	public GameObject[] shapePrefabsPool;
	public GameObject[] holePrefabsPool;
	[Range(1, 5)]
	public int noOfHoles;
	[Range(1, 5)]
	public int noOfDifferentShapes;
	[Range(0, 2)]
	public int noOfShapeDistractors;
	[Range(0, 2)]
	public int noOfColorDistractors;
	public bool matchColor;
	public bool useRefsForHoles;
	/// <summary>
	/// Start reads this array at noOfHoles - 1 for hole positions and at total shape count - 1 for
	/// shape positions, so with the ranges above it is indexed up to 8.
	/// </summary>
	public RefPositions[] refPosTransforms;
	[Header("---Debug---")]
	public int[] pickedShapeIndexes;
	public List<GameObject> shapes;
	public List<GameObject> holes;
	public GameObject lidPrefab;
	public Vector3 endSeqCamPos = Vector3.zero;
	public float endSeqCamXAngle = 33.3f;
	public bool doHint;
	/// <summary>
	/// Each camera coroutine increments this and keeps a copy; a loop that sees a newer value stops
	/// and skips its final snap, so the latest animation wins.
	/// </summary>
	private int camAnimID;

	/// <summary>
	/// Waits 2 s, then adds one balloon per hole at 0.3 s intervals before flying up; with
	/// noOfHoles = 3 the flight starts after about 2.9 s.
	/// </summary>
	public virtual IEnumerator addBalloonsAndFlyUp(){
		caterpillarScript.makeObjOfInterestNull();
		StartCoroutine(endSeqAnimateCamera());
		yield return new WaitForSeconds(2);
		for(int i = 0; i < noOfHoles ; i++){
			yield return new WaitForSeconds(0.3f);
			caterpillarScript.addBalloons(1,balloonScale);
		}
		StartCoroutine(caterpillarScript.flyUp());
	}

	/// <summary>
	/// Parenting the hole's Plattform to the shape makes it sink along with the shape. The shape
	/// then drops and spins, a lid rises and spins back, and the lid's joint swings open before the
	/// caterpillar walks to the hole.
	/// </summary>
	public virtual IEnumerator makeTrapDoor(Transform holeTransform, Transform shapeTransform){
		Transform platform = holeTransform.Find("Plattform");
		platform.SetParent(shapeTransform);
		// Tween calls take start, change and duration, so the shape ends 2.5 below its start and
		// turns a full 360 degrees.
		float holeDepth = -2.5f;
		float time = 0;
		float duration = 1f;

		float startYPos = shapeTransform.position.y;
		float startAngle = shapeTransform.eulerAngles.y;
		yield return new WaitForSeconds(0.5f);
		while(time <duration){
			Vector3 shapePos = shapeTransform.position;
			shapePos.y = Tween.QuadIn(time, startYPos, holeDepth, duration);
			shapeTransform.position = shapePos;
			Vector3 shapeAngles = shapeTransform.eulerAngles;
			shapeAngles.y = Tween.QuadIn(time, startAngle, 360f, duration);
			shapeTransform.eulerAngles = shapeAngles;
			time += Time.deltaTime;
			yield return null;
		}
		GameObject lid = (GameObject)Instantiate(lidPrefab);
		// The lid starts 2.5 below the hole, and the QuadOut change of +2.5 brings it to world y
		// 0.
		lid.transform.position = holeTransform.position + Vector3.up * holeDepth;
		startAngle = lid.transform.eulerAngles.y;
		time = 0;
		while(time <duration){
			Vector3 lidPos = lid.transform.position;
			lidPos.y = Tween.QuadOut(time,holeDepth, -holeDepth, duration);
			lid.transform.position = lidPos;
			Vector3 lidAngles = lid.transform.eulerAngles;
			lidAngles.y = Tween.QuadOut(time, startAngle, -360f, duration);
			lid.transform.eulerAngles = lidAngles;
			time += Time.deltaTime;
			yield return null;
		}
		// The loop exits on the first frame where time reaches duration, so the last tween value
		// can fall short; this snaps the lid to y 0 and to startAngle, which matches startAngle -
		// 360.
		Vector3 finalLidPos = lid.transform.position;
		finalLidPos.y = 0f;
		lid.transform.position = finalLidPos;
		Vector3 finalLidAngles = lid.transform.eulerAngles;
		finalLidAngles.y = startAngle;
		lid.transform.eulerAngles = finalLidAngles;
		Transform lidJoint = lid.transform.Find("Joint");
		time = 0;
		duration = 1f;
		AudioManager.Instance.PlayOneShot("sfx/trapdoor", 1f);


		// Only x changes, so the joint swings from 0 to 120 degrees about x with a bounce.
		Vector3 startEulerAngles = new Vector3(0,30.809f,0);
		Vector3 targetEulerAngles = new Vector3(120f,30.809f,0);
		while(time <duration){
			lidJoint.eulerAngles	= Tween.BounceOut(time, startEulerAngles, targetEulerAngles - startEulerAngles, duration);
			time += Time.deltaTime;
			yield return null;
		}
		StartCoroutine(caterpillarScript.goToHole(holeTransform.position, 1f));
		
	}

	/// <summary>
	/// Takes the current camera position as the target, starts 6 units toward -x and eases back
	/// over 4 s. It snaps to the target only if no newer camera animation has started.
	/// </summary>
	public virtual IEnumerator cameraPanIn(){
		camAnimID++;
		int internalID = camAnimID;
		Transform cameraTransform = Camera.main.transform;
		float time = 0;
		float duration = 4f;
		Vector3 startPos = cameraTransform.position - Vector3.right*6f;
		Vector3 targetPos = cameraTransform.position;
		
		while(time < duration && camAnimID == internalID){
			cameraTransform.position = Tween.QuadInOut(time, startPos, targetPos - startPos, duration);
			time += Time.deltaTime;
			yield return null;
		}

		if(camAnimID == internalID){
			cameraTransform.position = targetPos;
		}
	}

	public virtual void Start(){
		int i;
		int pickedIndex;
		int pickedShapeIndex;
		float percent;


		if(initWalkIn) caterpillarScript.walkIn();
		StartCoroutine(cameraPanIn());

		int colorIndex;

		caterpillarScript.addBalloons(initBalloonAmount,balloonScale);
		// Each object below increments colorIndex before use, so the first hole gets the color
		// after this random start.
		colorIndex = UnityEngine.Random.Range(0, holeTextures.Length);
		// Caps shape kinds at the hole count, so each picked kind gets at least one hole.
		noOfDifferentShapes = Mathf.Clamp(noOfDifferentShapes, 1, noOfHoles);
		
		pickedShapeIndexes = RandomExtras.PickNumbers(0, shapePrefabsPool.Length,
		                                                       noOfDifferentShapes);
		int[] pickedPosIndexes = RandomExtras.PickNumbers(0, noOfHoles + noOfShapeDistractors + noOfColorDistractors, 
		                                                         noOfHoles + noOfShapeDistractors + noOfColorDistractors);
		string str = string.Empty;
		foreach(int num in pickedPosIndexes) str += num + ", ";
		print ("pickedPosIndexes: "+str);

		// Pre-filling with null lets slots be set by index. Slots 0 to noOfHoles - 1 hold the
		// matching shapes, followed by shape distractors and then color distractors.
		shapes = new List<GameObject>(noOfHoles + noOfShapeDistractors + noOfColorDistractors);
		holes = new List<GameObject>(noOfHoles);
		for(i = 0; i < noOfHoles; i++){
			shapes.Add(null);	
			holes.Add(null);
		}
		
		for(i = 0; i < noOfShapeDistractors + noOfColorDistractors; i++){
			shapes.Add(null);
		}
		Vector3 [] holePositions = new Vector3[noOfHoles];
		for(i = 0; i < noOfHoles; i++){
			// Spaces holes 4.1 apart along z, centered on 0; three holes give z = -4.1, 0 and 4.1.
			holePositions[i] = new Vector3(5.25f, 0, -2.05f*(noOfHoles-1) + i*4.1f);
		}
		
		shuffleArray(holePositions);
		
		
		for(i = 0; i < noOfHoles; i++){
			
			// Spreads the picked kinds evenly over the holes; with 5 holes and 2 kinds,
			// pickedIndex runs 0, 0, 0, 1, 1.
			percent = i * 1f / noOfHoles;
			pickedIndex = Mathf.FloorToInt (pickedShapeIndexes.Length * percent);
			pickedShapeIndex = pickedShapeIndexes[pickedIndex];
			colorIndex++;
			colorIndex%= holeTextures.Length;
			
			// Instantiate the hole objects.
			holes[i] = (GameObject)Instantiate (holePrefabsPool[pickedShapeIndex]);
			if(useRefsForHoles) holes[i].transform.position = refPosTransforms[noOfHoles-1].refHolesTransforms[i].position;
			else holes[i].transform.position = holePositions[i];
			// Link the color and shape indices to the hole objects.
			LinkShapesAndHoles lh = (LinkShapesAndHoles)holes[i].GetComponent(typeof(LinkShapesAndHoles));
			// Only with matchColor does the hole's edge get a texture and the hole get a
			// colorIndex.
			if(matchColor){
				Renderer holeRenderer = holes[i].transform.Find ("Edge")
					.renderer;
				holeRenderer.material.mainTexture = holeTextures[colorIndex];
				lh.colorIndex = colorIndex;
			}
			lh.shapeIndex = pickedShapeIndex;
			
			//Instantiate the shape object
			shapes[i] = (GameObject)Instantiate (shapePrefabsPool[pickedShapeIndex]);
			// shapes.Count is already the full total because of the pre-fill, so the reference set
			// for that total is used and pickedPosIndexes picks its slot.
			shapes[i].transform.position = refPosTransforms[shapes.Count-1].refShapeTransforms[pickedPosIndexes[i]].position;
			// Uses the same colorIndex as hole i, so shape i matches hole i in both shape and
			// color.
			shapes[i].renderer.material.mainTexture = shapeTextures[colorIndex];
			
			// Link the color and shape indices to the draggable shape.
			lh = (LinkShapesAndHoles)shapes[i].GetComponent(typeof(LinkShapesAndHoles));
			lh.shapeIndex = pickedShapeIndex;
			if(matchColor) lh.colorIndex = colorIndex;
		}
		
		// Each shape distractor takes a random prefab index not yet picked, so it snaps to no
		// hole. Appending that index keeps the next distractor different. The loop ends only if
		// the pool still holds an unpicked index.
		for(i = 0; i < noOfShapeDistractors; i++){
			// Seeding with an already picked index makes the search loop run at least once.
			int distractorShapeIndex = pickedShapeIndexes[0];
			while(indexOf(distractorShapeIndex,pickedShapeIndexes) != -1)
			{
				distractorShapeIndex = UnityEngine.Random.Range(0, shapePrefabsPool.Length);
			}
			pickedShapeIndexes = pickedShapeIndexes.Concat(new int[]{distractorShapeIndex}).ToArray();

			shapes[i+noOfHoles] = (GameObject)Instantiate(shapePrefabsPool[distractorShapeIndex]);
			shapes[i+noOfHoles].transform.position = refPosTransforms[shapes.Count-1].refShapeTransforms[pickedPosIndexes[i+noOfHoles]].position;
			colorIndex++;
			colorIndex%= holeTextures.Length;
			shapes[i+noOfHoles].renderer.material.mainTexture = shapeTextures[colorIndex];
			
			LinkShapesAndHoles lh = (LinkShapesAndHoles)shapes[i+noOfHoles].GetComponent(typeof(LinkShapesAndHoles));
			lh.shapeIndex = distractorShapeIndex;
			if(matchColor) lh.colorIndex = colorIndex;
		}
		
		for(i = 0; i < noOfColorDistractors; i++){
			int slot = i + noOfHoles + noOfShapeDistractors;
			// Color distractors reuse picked kinds but advance colorIndex. With matchColor they
			// can snap to same-shape holes yet fit only where the color index also matches.
			percent = i * 1f / noOfColorDistractors;
			pickedIndex = Mathf.FloorToInt (pickedShapeIndexes.Length * percent);
			pickedShapeIndex = pickedShapeIndexes[pickedIndex];
			
			//Instantiate the shape object
			shapes[slot] = (GameObject)Instantiate (shapePrefabsPool[pickedShapeIndex]);
			shapes[slot].transform.position = refPosTransforms[shapes.Count-1].refShapeTransforms[pickedPosIndexes[slot]].position;
			colorIndex++;
			colorIndex%= holeTextures.Length;
			shapes[slot].renderer.material.mainTexture = shapeTextures[colorIndex];
			
			// Link the color and shape indices to the draggable shape.
			LinkShapesAndHoles lh = (LinkShapesAndHoles)shapes[slot].GetComponent(typeof(LinkShapesAndHoles));
			lh.shapeIndex = pickedShapeIndex;
			if(matchColor) lh.colorIndex = colorIndex;
		}
		
		// Link shapes to holes.
		foreach(GameObject shapeGO in shapes){
			LinkShapesAndHoles shapeLink = (LinkShapesAndHoles)shapeGO.GetComponent(typeof(LinkShapesAndHoles));
			int shapeIndex = shapeLink.shapeIndex;
			int shapeColorIndex = shapeLink.colorIndex;
			DragObject dragObject = (DragObject)shapeGO.GetComponent(typeof(DragObject));
			foreach(GameObject holeGO in holes){
				LinkShapesAndHoles holeLink = (LinkShapesAndHoles)holeGO.GetComponent(typeof(LinkShapesAndHoles));
				if(shapeIndex == holeLink.shapeIndex){
					dragObject.availableSnapPoints.Add(holeGO);
					
					if(shapeColorIndex == holeLink.colorIndex){
						dragObject.fittingSnapPoints.Add(holeGO);
					} 
				}
			}
		}

		// Passes shapes[0] as both the hint's start and the dragged object, with holes[0] as its
		// target.
		if(doHint) StartCoroutine(hint(shapes[0], holes[0], shapes[0]));
	}
	
	/// <summary>
	/// Removing the hole from holes and from every shape's availableSnapPoints stops any other
	/// shape from snapping there. Disabling the collider keeps the placed shape from being hit
	/// again. An empty holes list means the last hole was filled and triggers the reward's end.
	/// </summary>
	public virtual void shapePutToHole(ShapeAndHole shapeAndHole){
		holes.Remove (shapeAndHole.hole);
		shapeAndHole.shape.collider.enabled = false;
		
		foreach (GameObject go in shapes)
		{
			DragObject dragObject = (DragObject)go.GetComponent(typeof(DragObject));
			if(dragObject.availableSnapPoints.Contains(shapeAndHole.hole)) dragObject.availableSnapPoints.Remove(shapeAndHole.hole);
			
		}
		
		// Place the shape in the hole.
		shapeAndHole.shape.transform.position = shapeAndHole.hole.transform.position - Vector3.up*0.2f;
		
		
		
		// Remove the shape from the shapes list.
		shapes.Remove(shapeAndHole.shape);
		
		// Balloon adds one balloon per placement, while Balloons adds them all at the end in
		// addBalloonsAndFlyUp.
		if(reward == Reward.Balloon){
			caterpillarScript.addBalloons(1,balloonScale);
			
			// If the last hole is filled then fly up!
			if(holes.Count < 1) StartCoroutine(caterpillarScript.flyUp());
		}
		
		if(reward == Reward.TrapDoor){
			if(holes.Count < 1) StartCoroutine(makeTrapDoor(shapeAndHole.hole.transform, shapeAndHole.shape.transform));
		}

		if(reward == Reward.Balloons){
			if(holes.Count < 1) StartCoroutine(addBalloonsAndFlyUp());
		}

		AudioManager.Instance.PlayOneShotRandom(AudioManager.Instance.shapeNotesPaths, 1f);
	}
	
	/// <summary>
	/// Linear search that returns the first matching index, or -1 when there is no match or the
	/// array is empty.
	/// </summary>
	public virtual int indexOf(int n, int[] array){
		int i = 0;
		
		for(; i < array.Length; i++) 
			if(array[i] == n) return i;
		
		return -1;
	}

	public virtual IEnumerator endSeqAnimateCamera(){
		// A zero endSeqCamPos turns this move off.
		if(endSeqCamPos == Vector3.zero) yield break;
		// Over 3 s, moves the camera to endSeqCamPos and tilts it about x to endSeqCamXAngle, then
		// snaps both exactly if it was not overtaken.
		camAnimID++;
		int internalID = camAnimID;
		Transform cameraTransform = Camera.main.transform;
		float time = 0;
		float duration = 3f;
		Vector3 startPos = cameraTransform.position;
		float startXAngle = cameraTransform.eulerAngles.x;
		while(time < duration && camAnimID == internalID){
			cameraTransform.position = Tween.QuadInOut(time, startPos, endSeqCamPos - startPos, duration);
			Vector3 camAngles = cameraTransform.eulerAngles;
			camAngles.x = Tween.QuadInOut(time, startXAngle, endSeqCamXAngle - startXAngle, duration);
			cameraTransform.eulerAngles = camAngles;
			time += Time.deltaTime;
			yield return null;
		}
		
		if(camAnimID == internalID){
			cameraTransform.position = endSeqCamPos;
			Vector3 finalAngles = cameraTransform.eulerAngles;
			finalAngles.x = endSeqCamXAngle;
			cameraTransform.eulerAngles = finalAngles;
		}
	}
	
	/// <summary>
	/// Shuffles in place, swapping each element with a random index anywhere in the array.
	/// </summary>
	public virtual void shuffleArray (Vector3 [] refArray)
	{
		for (int i=0; i<refArray.Length; i++) {
			int randomIndex = UnityEngine.Random.Range (0, refArray.Length);
			Vector3 temp = refArray [i];
			refArray [i] = refArray [randomIndex];
			refArray [randomIndex] = temp;
		}
	}

	/// <summary>
	/// Every 15 s, waits while goToDrag is being dragged and for 1.5 s after each release, then
	/// shows a drag hint toward one unit above toGO. Once goToDrag has left shapes because it was
	/// placed, the loop ends.
	/// </summary>
	public virtual IEnumerator hint(GameObject fromGO, GameObject toGO, GameObject goToDrag){
		while(true){
			yield return new WaitForSeconds(15);
			while(goToDrag.tag == "DraggedObject"){
				while(goToDrag.tag == "DraggedObject") yield return null;
				yield return new WaitForSeconds(1.5f);
			}
			if(shapes.Contains(goToDrag) && goToDrag.tag != "DraggedObject")
			HintsEngine.Instance.startDragHintCoroutine(fromGO.transform.position, toGO.transform.position + Vector3.up, goToDrag);
			else break;
		}
	}
}
