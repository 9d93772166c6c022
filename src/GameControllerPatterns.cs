/*
 * Builds and runs a pattern puzzle: a row of items follows `fullPattern`, its last `puzzleLength`
 * slots become holes, and draggable pieces are spawned below the row. `Start` shuffles the prefab
 * pool, lays out the items and holes, and links each `DragObject` to its available and fitting
 * holes. `shapePutToHole` takes a shape and hole pair, uses up the hole and stores the shape in
 * `items`. Once no slot of `items` is null, it starts `endSequence`. `camID` and `wiggleID` are
 * generation counters; bumping one ends any earlier camera or wiggle coroutine at its next check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameControllerPatterns : MonoBehaviour
{
	/// <summary>
	/// Indexes into `itemsPrefabsPool`; within one run, equal numbers spawn the same prefab,
	/// because the pool is shuffled only in `Start`.
	/// </summary>
	public List<int> fullPattern;
	public int puzzleLength = 3;
	public List<GameObject> itemsPrefabsPool;
	public float spacing = 3f;
	/// <summary>
	/// One entry per `fullPattern` position, appended in `Start`; hole positions hold null until a
	/// shape is placed there.
	/// </summary>
	public GameObject[] items;
	public GameObject holePrefab;
	public GameObject[] holes;
	/// <summary>
	/// Extra draggable pieces beyond the number of holes.
	/// </summary>
	public int leftoverItems = 1;
	public GameObject[] draggingItems;
	public bool randomRotation = true;
	public bool autoAlignLastPiece = true;
	public GameObject[] forcedEndItemsPrefabs;
	/// <summary>
	/// When non-empty, the pool indexes for the draggable pieces, cycled with modulo; otherwise the
	/// pieces are taken from the end of `fullPattern`.
	/// </summary>
	public int[] draggableObjectIndexes;

	/// <summary>
	/// Holes still free; a filled hole is removed, so a second drop on it is refused.
	/// </summary>
	List<GameObject> holesList;

	int wiggleID;
	int camID;

	virtual public void Start() {
		// The shuffle sets which prefab each pattern number means; the loop below reshuffles while
		// the prefab at the last pattern index is not in `forcedEndItemsPrefabs`.
		shuffleArray(itemsPrefabsPool);

		while (forcedEndItemsPrefabs != null && forcedEndItemsPrefabs.Length > 0 && indexOf(itemsPrefabsPool[fullPattern[fullPattern.Count - 1]], forcedEndItemsPrefabs) == -1) shuffleArray(itemsPrefabsPool);

		for (int i = 0; i < fullPattern.Count; i++) {
			// Centres the row on x = 0: with Count 5 and spacing 3, the x values are -6, -3, 0, 3,
			// 6.
			Vector3 pos = new Vector3(
				-(fullPattern.Count - 1) * spacing * 0.5f + i * spacing, 
				0, 
				0);
			GameObject go = null;
			// With Count 5 and puzzleLength 3, positions 0 and 1 are shown items and positions 2
			// to 4 are holes.
			if (i < fullPattern.Count - puzzleLength) {
				go = (GameObject) Instantiate(itemsPrefabsPool[fullPattern[i]], pos, itemsPrefabsPool[fullPattern[i]].transform.rotation);
				items = items.Concat(new GameObject[] { go }).ToArray();
				// Disabling the collider keeps shown items out of physics and raycast hits.
				go.collider.enabled = false;
			} else {
				GameObject holeGO = (GameObject) Instantiate(holePrefab, pos, Quaternion.identity);
				PatternIndex holePattern = holeGO.GetComponent<PatternIndex>();
				// Each hole records the pattern number it expects.
				holePattern.patternIndex = fullPattern[i];
				holes = holes.Concat(new GameObject[] { holeGO }).ToArray();
				// `go` is still null here; it keeps `items` aligned with `fullPattern` until a
				// shape fills the slot.
				items = items.Concat(new GameObject[] { go }).ToArray();
			}
		}

		// For example, puzzleLength 3 and leftover 1 give 4 pieces.
		draggingItems = new GameObject[puzzleLength + leftoverItems];
		for (int i = 0; i < puzzleLength + leftoverItems; i++) {
			// The fallback reads `fullPattern` backwards: with Count 5, i = 0..3 uses positions 4,
			// 3, 2, 1. So puzzleLength + leftoverItems must not exceed Count.
			if (draggableObjectIndexes != null && draggableObjectIndexes.Length > 0) draggingItems[i] = (GameObject) Instantiate(itemsPrefabsPool[ draggableObjectIndexes[i % draggableObjectIndexes.Length] ] );
			else draggingItems[i] = (GameObject) Instantiate(itemsPrefabsPool[ fullPattern[fullPattern.Count-1 - i ] ] );
			if (randomRotation) {
				Vector3 euler = draggingItems[i].transform.eulerAngles;
				euler.y = Random.Range(0, 360f);
				draggingItems[i].transform.eulerAngles = euler;
			}

			// The same pool index used to instantiate the piece, recomputed to match it against
			// the holes.
			int index = (draggableObjectIndexes != null && draggableObjectIndexes.Length > 0)? draggableObjectIndexes[i % draggableObjectIndexes.Length] : fullPattern[fullPattern.Count-1 - i];
			DragObject dr = draggingItems[i].GetComponent<DragObject>();
			// Every hole is a snap point for every piece, but only holes whose patternIndex equals
			// the piece's index count as fitting.
			for (int j = 0; j < holes.Length; j++) {
				PatternIndex holePattern = holes[j].GetComponent<PatternIndex>();
				int pattern = holePattern.patternIndex;
				dr.availableSnapPoints.Add(holes[j]);
				if (pattern == index) dr.fittingSnapPoints.Add(holes[j]);
			}
		}

		// Without this shuffle, the pieces would be laid out in reverse pattern order.
		shuffleArray(draggingItems);

		//spawn dragobjects
		for (int i = 0; i < draggingItems.Length; i++) {
			// `i % 2 * 2 - 1` is -1 for even i and +1 for odd i, so pieces alternate up to 3 units
			// either side of z = -15.
			Vector3 pos = new Vector3(
				-(draggingItems.Length - 1) * spacing * 0.5f + i * spacing, 
				0, 
				-15 + ( i % 2 * 2 - 1) * Random.Range(0, 3f));
			draggingItems[i].transform.position = pos;
		}

		// Widens the view for long rows: Count 8 with spacing 3 gives 8 + 3 * 2 * 0.5 = 11.
		if (fullPattern.Count > 6) Camera.main.orthographicSize = 8 + spacing * (fullPattern.Count - 6) * 0.5f;

		// A copy, so removing filled holes leaves `holes` intact for index lookups.
		holesList = new List<GameObject>(holes);

		StartCoroutine(cameraPanIn());
	}

	virtual public void shapePutToHole(ShapeAndHole shapeAndHole) {

		// A hole missing from the list is already filled; the shape is sent back and nothing else
		// changes.
		if (holesList.Contains(shapeAndHole.hole)) holesList.Remove(shapeAndHole.hole);
		else {
			shapeAndHole.shape.SendMessage("snapBack");
			return;
		}

		shapeAndHole.shape.transform.position = shapeAndHole.hole.transform.position;
		DragObject[] dragObjects = (DragObject[]) GameObject.FindObjectsOfType(typeof(DragObject));
		// Removes the filled hole from every `DragObject`'s available snap points.
		foreach (DragObject dragObject in dragObjects) if (dragObject.availableSnapPoints.Contains(shapeAndHole.hole)) dragObject.availableSnapPoints.Remove(shapeAndHole.hole);
		shapeAndHole.hole.SetActive(false);
		int holeIndex = -1;
		// Finds the hole's position in `holes`; it maps to slot `items.Length - puzzleLength +
		// holeIndex`. With 5 items and puzzleLength 3, hole 1 maps to slot 3.
		for (int i = 0; i < holes.Length; i++) {
			if (shapeAndHole.hole == holes[i]) {
				holeIndex = i;
				break;
			}
		}

		// The last hole's piece gets yaw -45, the same angle `rotateItem` ends on.
		if (autoAlignLastPiece && holeIndex == holes.Length - 1) {
			Vector3 shapeEuler = shapeAndHole.shape.transform.eulerAngles;
			shapeEuler.y = -45f;
			shapeAndHole.shape.transform.eulerAngles = shapeEuler;
		}

		Transform shadow = shapeAndHole.shape.transform.Find("Shadow");
		if (shadow != null) {
			shadow.gameObject.SetActive(true);
			// Detaching keeps the shadow at its world position as a scene root object.
			shadow.SetParent(null);
		}
		if (holeIndex > -1) items[items.Length - puzzleLength + holeIndex] = shapeAndHole.shape;

		// The puzzle is done only when no slot is null.
		bool itemsFilled = true;
		foreach (GameObject go in items) {
			if (go == null) {
				itemsFilled = false;
			}
		}
		if(itemsFilled) StartCoroutine(endSequence());

		AudioManager.Instance.PlayOneShotRandom(AudioManager.Instance.shapeNotesPaths, 1);
	}

	/// <summary>
	/// Disables camera input and tweens the camera over 2 s to the last item's x with size 5. It
	/// then runs the caterpillar eating animation, asks it to load the next level, and finally
	/// re-enables input. An object tagged Caterpillar must exist.
	/// </summary>
	virtual public IEnumerator endSequence() {
		Camera.main.SendMessage("enableInput", false);
		Vector3 startCamPos = Camera.main.transform.position;
		Vector3 targetCamPos = new Vector3(items[items.Length - 1].transform.position.x, startCamPos.y, startCamPos.z);
		Vector3 changeCam = targetCamPos - startCamPos;
		float t = Time.deltaTime, d = 2f;
		float startCamSize = Camera.main.orthographicSize;
		float endCamSize = 5f;
		float changeSize = endCamSize - startCamSize;
		// Bumping `camID` stops a running `cameraPanIn` and skips its final snap.
		camID++;

		while (t < d) {
			Camera.main.transform.position = Tween.QuadInOut(t, startCamPos, changeCam, d);
			Camera.main.orthographicSize = Tween.QuadInOut(t, startCamSize, changeSize, d);
			t += Time.deltaTime;
			yield return null;
		}

		// The loop ends before t reaches d, so the exact end values are set here.
		Camera.main.transform.position = targetCamPos;
		Camera.main.orthographicSize = endCamSize;

		StartCoroutine(startWiggle(items[items.Length - 1].transform));	
		if (AudioManager.Instance != null) AudioManager.Instance.PlayOneShot("sfx/munching", 1);

		yield return new WaitForSeconds(1f);

		GameObject caterpillarGO = GameObject.FindGameObjectWithTag("Caterpillar");
		CaterpillarAI caterpillarScript = caterpillarGO.GetComponent<CaterpillarAI>();
		Animation caterpillarAnimation = caterpillarGO.GetComponent<Animation>();
		Renderer bodyRenderer = caterpillarGO.transform.Find("Cat_Body").renderer;
		caterpillarAnimation.Play("EatOut", PlayMode.StopAll);
		caterpillarAnimation["EatOut"].speed = 0.67f;
		items[items.Length - 1].SendMessage("createHole");
		// Places the caterpillar at the last item, faces it opposite the item's yaw, then moves it
		// 2.305 units along its new forward.
		caterpillarGO.transform.position = items[items.Length - 1].transform.position;
		float ang = items[items.Length - 1].transform.eulerAngles.y + 180;
		Vector3 caterpillarEuler = caterpillarGO.transform.eulerAngles;
		caterpillarEuler.y = ang;
		caterpillarGO.transform.eulerAngles = caterpillarEuler;
		caterpillarGO.transform.Translate(Vector3.forward * 2.305f);
		bodyRenderer.enabled = false;
		caterpillarGO.SendMessage("switchShadows", false);
		yield return new WaitForSeconds(1f);

		bodyRenderer.enabled = true;
		caterpillarGO.SendMessage("switchShadows", true);
		yield return new WaitForSeconds(1f);
		stopWiggle();
		caterpillarAnimation.CrossFade("Sit", 0.4f);
		CaterpillarAI.currentActivity = "nothing";
		caterpillarGO.SendMessage("makeObjOfInterestNull");
		yield return new WaitForSeconds(1.5f);
		caterpillarGO.SendMessage("loadNextLevel");
		yield return new WaitForSeconds(2f);

		Camera.main.SendMessage("enableInput", true);
	}

	/// <summary>
	/// Never ends by itself; each frame it keeps the balloon 0.4 units toward -z from the
	/// reference.
	/// </summary>
	virtual public IEnumerator updateBalloonPos(Transform refTransform, Transform balloonTransform) {
		while (true) {
			balloonTransform.position = refTransform.position + Vector3.back * 0.4f;
			yield return null;
		}
	}

	/// <summary>
	/// Eases y from 0 up to 1 over 0.3 s, then back down over 0.3 s, and finally sets y to exactly
	/// 0. The start is y = 0, whatever the item's current height.
	/// </summary>
	virtual public IEnumerator jumpItem(Transform itemTransform) {
		float startValue = 0;
		float changeInValue = 1;
		float time = Time.deltaTime, duration = 0.3f;
		Vector3 itemPos;
		while (time < duration) {
			itemPos = itemTransform.position;
			itemPos.y = Tween.QuadOut(time, startValue, changeInValue, duration);
			itemTransform.position = itemPos;
			time += Time.deltaTime;
			yield return null;
		}
		startValue = changeInValue;
		changeInValue = -changeInValue;
		time = 0;
		while (time < duration) {
			itemPos = itemTransform.position;
			itemPos.y = Tween.QuadIn(time, startValue, changeInValue, duration);
			itemTransform.position = itemPos;
			time += Time.deltaTime;
			yield return null;
		}
		itemPos = itemTransform.position;
		itemPos.y = 0;
		itemTransform.position = itemPos;
	}

	virtual public IEnumerator rotateItem(Transform itemTransform) {
		float startValue = itemTransform.eulerAngles.y;
		// The tween ends at yaw 675, and 675 mod 360 = 315, which is the same as the -45 set
		// afterwards, so the final assignment causes no visible jump.
		float changeInValue = -startValue + 675f;
		float time = Time.deltaTime, duration = 1f;
		Vector3 itemEuler;
		while (time < duration) {
			itemEuler = itemTransform.eulerAngles;
			itemEuler.y = Tween.QuadInOut(time, startValue, changeInValue, duration);
			itemTransform.eulerAngles = itemEuler;
			time += Time.deltaTime;
			yield return null;
		}
		itemEuler = itemTransform.eulerAngles;
		itemEuler.y = -45f;
		itemTransform.eulerAngles = itemEuler;
	}

	virtual public void shuffleArray(List<GameObject> refList) {
		for (int i = 0; i < refList.Count; i++) {
			// Swaps each index with a random index from the whole range; the integer
			// `Random.Range` excludes its maximum.
			int id = Random.Range(0, refList.Count);
			GameObject temp = refList[i];
			refList[i] = refList[id];
			refList[id] = temp;
		}
	}

	virtual public void shuffleArray(GameObject[] refArray) {
		for (int i = 0; i < refArray.Length; i++) {
			int id = Random.Range(0, refArray.Length);
			GameObject temp = refArray[i];
			refArray[i] = refArray[id];
			refArray[id] = temp;
		}
	}

	/// <summary>
	/// Each step eases toward a random offset of up to 3 degrees in x and z around the starting
	/// angles, over 0.05 to 0.1 s. It runs until `wiggleID` changes, or until it bumps the ID
	/// itself after more than 100 steps.
	/// </summary>
	virtual public IEnumerator startWiggle(Transform refTransform) {
		wiggleID++;
		int internalID = wiggleID;
		float wiggleAmount = 3f;
		Vector3 initValue = Geometry.EulerAnglesToHumanAngles(refTransform.eulerAngles);
		int infcheck = 0;

		while (wiggleID == internalID) {
			++infcheck;
			float time = .0167f;
			Vector3 startValue = Geometry.EulerAnglesToHumanAngles(refTransform.eulerAngles);
			Vector2 randomCircleValue = Random.insideUnitCircle * wiggleAmount;
			Vector3 targetValue = new Vector3(randomCircleValue.x, 0, randomCircleValue.y) + initValue;
			Vector3 changeInValue = targetValue - startValue;
			float duration = Random.Range(.05f, .1f);

			while (time < duration && wiggleID == internalID) {
				refTransform.eulerAngles = Tween.QuadInOut(time, startValue, changeInValue, duration);
				time += Time.deltaTime;
				yield return null;
			}
			if (infcheck>100) wiggleID++;
		}
	}

	/// <summary>
	/// Ends any running `startWiggle` at its next check.
	/// </summary>
	virtual public void stopWiggle() {
		wiggleID++;
	}

	/// <summary>
	/// Pans from 6 units left of the current position back to it over 4 s; the final snap is
	/// skipped if a later `camID` bump took over.
	/// </summary>
	virtual public IEnumerator cameraPanIn() {
		++camID;
		int internalID = camID;
		Transform cameraTransform = Camera.main.transform;
		float time = 0, duration = 4;
		Vector3 startPos = cameraTransform.position - Vector3.right * 6;
		Vector3 targetPos = cameraTransform.position;
		while (time < duration && internalID == camID) {
			cameraTransform.position = Tween.QuadInOut(time, startPos, targetPos - startPos, duration);
			time += Time.deltaTime;
			yield return null;
		}
		if (internalID == camID) cameraTransform.position = targetPos;
	}

	/// <summary>
	/// Compares by reference and returns -1 when `go` is absent.
	/// </summary>
	virtual public int indexOf(GameObject go, GameObject[] gos) {
		for (int i = 0; i < gos.Length; i++) {
			if (gos[i] == go) return i;
		}
		return -1;
	}
}
