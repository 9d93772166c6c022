/*
 * Builds a row from fullPattern in which the last puzzleLength slots become holes, then spawns
 * draggable pieces lower down whose texture offsets pick a pattern and a color, and links each
 * piece's snap points to the holes. When a piece lands, shapePutToHole writes it into the matching
 * items slot. Once no slot is null, endSequence frames one piece, knocks it over with physics,
 * plays the caterpillar hit animation and asks the caterpillar to load the next level. Counters
 * such as camID and wiggleID let a newer coroutine stop an older one of the same kind. Start must
 * run before shapePutToHole, because Start creates holesList.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


	[System.Serializable]
	public class GameControllerPatternsColor : MonoBehaviour 
	{
		public PatternType patternType;
		public List<int> fullPattern;
		public int puzzleLength;
		public GameObject circlePrefab;
		public float spacing;
		public GameObject[] items;
		public GameObject holePrefab;
		public GameObject[] holes;
		public int leftoverItems;
		public GameObject[] draggingItems;
		public bool randomRotation;
		public bool autoAlignLastPiece;
		public int[] draggableObjectIndexes;

		public GameControllerPatternsColor() //<-- constructor
		{
			puzzleLength = 2;
			spacing = 3f;
		}

		/// <summary>
		/// Because colorIndex starts from this value, the loop in Start must pick a color different
		/// from the one chosen the last time Start ran.
		/// </summary>
		[System.NonSerialized] public static int lastColorIndex = -1; //will be persistent between re-launches of game controller unless script is recompiled
		
		public virtual void Start (){
			int colorIndex = lastColorIndex;
			int[] colorIndexes = null;
			int[] patternIndexes = RandomExtras.PickNumbers(0, 3, 3);
			if (this.patternType == PatternType.Color) 
			{
				colorIndexes = RandomExtras.PickNumbers(0, 3, 3);
			} 
			else 
			{
				// In the other modes every piece shares one color. Random.Range(0, 3) returns 0, 1
				// or 2, and the loop rerolls until the result differs from lastColorIndex.
				while (colorIndex == lastColorIndex) 
				{
					colorIndex = UnityEngine.Random.Range(0, 3);
				}
				lastColorIndex = colorIndex;
			}
			// patternIndexes and colorIndexes are indexed by a fullPattern value, turning that
			// value into a texture column and row.
			patternIndexes = RandomExtras.PickNumbers(0, 3, 3);
			
			int i = 0;
			PatternIndex pi = null;
			int pattern = 0;
			Vector3 pos = new Vector3( 0, 0, 0);
			for (i=0; i<this.fullPattern.Count; i++)
			{
				// Centers the row on x = 0. With 5 entries and spacing 3, the positions are -6,
				// -3, 0, 3 and 6.
				pos = new Vector3(-(this.fullPattern.Count-1)*this.spacing*0.5f + i*this.spacing, 0, 0);
				
				GameObject newItem = null;
				// Leading entries become fixed pieces with their colliders off, so they can't be
				// picked up. For example, with 5 entries and puzzleLength 2, indexes 3 and 4
				// become holes, each tagged with the pattern value it expects.
				if (i < this.fullPattern.Count - this.puzzleLength)
				{
					newItem = UnityEngine.Object.Instantiate(this.circlePrefab, pos, this.circlePrefab.transform.rotation) as GameObject;
					if (this.patternType == PatternType.Color) colorIndex = colorIndexes[this.fullPattern[i]];
					pattern = patternIndexes[this.fullPattern[i]];
					this.setColorAndPattern(newItem.renderer, colorIndex, pattern);
					this.items = this.items.Concat(new GameObject[] { newItem }).ToArray();
					newItem.collider.enabled = false;
				} 
				else 
				{
					var newHole = UnityEngine.Object.Instantiate(this.holePrefab, pos, Quaternion.identity) as GameObject;
					pi = newHole.GetComponent(typeof(PatternIndex)) as PatternIndex;
					pi.patternIndex = this.fullPattern[i];
					this.holes = this.holes.Concat(new GameObject[] { newHole }).ToArray();
					// A null placeholder keeps items aligned with fullPattern. shapePutToHole
					// later writes the placed piece here, and the end check waits until every null
					// has been replaced.
					this.items = this.items.Concat(new GameObject[] { newItem }).ToArray();
				}
			}
			
			// One draggable piece is made for each hole, plus leftoverItems extra decoys.
			this.draggingItems = new GameObject[this.puzzleLength+this.leftoverItems];
			for (i=0; i<this.puzzleLength+this.leftoverItems; i++)
			{
				this.draggingItems[i] = UnityEngine.Object.Instantiate(this.circlePrefab, pos, this.circlePrefab.transform.rotation) as GameObject;
				// Without draggableObjectIndexes, pieces take fullPattern values from the end
				// backwards, so piece 0 gets the last entry. Otherwise the list is cycled with a
				// modulo: values {0, 2} across 3 pieces give 0, 2, 0.
				var patternToPick = this.draggableObjectIndexes == null || this.draggableObjectIndexes.Length <= 0 ? this.fullPattern[this.fullPattern.Count-1-i] : this.draggableObjectIndexes[i%this.draggableObjectIndexes.Length];
				
				if (this.patternType == PatternType.Color) colorIndex = colorIndexes[patternToPick];
				pattern = patternIndexes[patternToPick];
				this.setColorAndPattern(this.draggingItems[i].renderer, colorIndex, pattern);
				var dragObj = this.draggingItems[i].GetComponent(typeof(DragObject)) as DragObject;  
				
				for (int holeIndex = 0; holeIndex < this.holes.Length; holeIndex++) 
				{
					pi = this.holes[holeIndex].GetComponent(typeof(PatternIndex)) as PatternIndex;
					int ind = pi.patternIndex;
					
					// Every hole is a candidate snap point for every piece, but only holes whose
					// patternIndex equals this piece's value count as fitting.
					dragObj.availableSnapPoints.Add(this.holes[holeIndex]);
					if (ind == patternToPick) 
					{
						dragObj.fittingSnapPoints.Add(this.holes[holeIndex]);
					}
				}
			}
			
			// Shuffling before positioning puts the matching pieces and decoys in random slots
			// along the lower row.
			shuffleArray(this.draggingItems);
			for (i=0; i<this.draggingItems.Length; i++)
			{
				// Pieces are spaced like the top row at z = -15. The factor i%2*2-1 is -1 for even
				// indexes and +1 for odd ones, so even pieces shift up to 3 units toward -z and
				// odd pieces toward +z.
				Vector3 posV = new Vector3(-(this.draggingItems.Length-1)*this.spacing*0.5f + i*this.spacing, 0, -15f + (i%2*2-1)*UnityEngine.Random.Range(0f, 3f));
				this.draggingItems[i].transform.position = posV;
			}
			
			// Widens the orthographic view for long rows. With 8 entries and spacing 3, the size
			// becomes 8 + 3*2*0.5 = 11.
			if (this.fullPattern.Count > 6) Camera.main.orthographicSize = 8+this.spacing * (this.fullPattern.Count - 6) * 0.5f;
			// holesList tracks the holes that are still open. holes itself stays intact, so a
			// hole's position in it can be mapped to an items slot.
			holesList = new List<GameObject>(this.holes);
			StartCoroutine(cameraPanIn());
		}
		
		private List<GameObject> holesList;
		
		public virtual void shapePutToHole (ShapeAndHole shapeAndHole){
			// A hole that has already been filled, or that isn't in this puzzle, sends the piece
			// back and ends the call here.
			if (holesList.Contains(shapeAndHole.hole))
			{
				holesList.Remove(shapeAndHole.hole);
			} 
			else
			{
				shapeAndHole.shape.SendMessage("snapBack");
				return;
			}
			
			shapeAndHole.shape.transform.position = shapeAndHole.hole.transform.position;
			
			//remove hole from all possible snap points
			DragObject[] draggable = UnityEngine.Object.FindObjectsOfType(typeof(DragObject)) as DragObject[];
			for (int i = 0; i < draggable.Length; i++) 
			{
				if (draggable[i].availableSnapPoints.Contains(shapeAndHole.hole))
				{
					draggable[i].availableSnapPoints.Remove(shapeAndHole.hole);
				}
			}
			
			//remove hole from scene
			shapeAndHole.hole.SetActive(false);
		
			// Finds the hole's position within holes, because holes line up with the last
			// puzzleLength items slots.
			int index = -1;
			for (int searchIndex =0; searchIndex < this.holes.Length; searchIndex++) {
				if (shapeAndHole.hole == this.holes[searchIndex]) {
					index = searchIndex; break;
				}
			}
			
			// Only when autoAlignLastPiece is set and the filled hole is the last one does the
			// piece's yaw get fixed at -45 degrees.
			if (this.autoAlignLastPiece && index == this.holes.Length-1)
			{
				int rot = -45;
				Vector3 v3Temp = shapeAndHole.shape.transform.eulerAngles;
				v3Temp.y = rot;
				shapeAndHole.shape.transform.eulerAngles = v3Temp;
			}

			//remove shadow
			Transform shadowTransform = shapeAndHole.shape.transform.Find("Shadow");
			// The child named Shadow is switched on and detached from the piece, so later moves of
			// the piece no longer carry it along.
			if (shadowTransform != null)
			{
			    shadowTransform.gameObject.SetActive(true);
				shadowTransform.SetParent(null);
			}

			// Maps the hole index to its items slot. With 5 items and puzzleLength 2, hole 1 fills
			// items[4].
			if (index > -1) this.items[this.items.Length-this.puzzleLength+index] = shapeAndHole.shape;
			
			// The end sequence starts only once no items slot is still null.
			var itemsFilled = true;
			foreach (GameObject go in this.items) 
			{
				if (go == null) itemsFilled = false;
			}
			
			if (itemsFilled) StartCoroutine(endSequence() );
			AudioManager.Instance.PlayOneShotRandom(AudioManager.Instance.shapeNotesPaths, 1);
		}
		
		/// <summary>
		/// Disables input, then over 2 seconds eases the camera to a random item's x while zooming
		/// to size 5. It then tips that item with two opposite impulses a quarter second apart.
		/// After 0.75 s the caterpillar is placed against the item and plays HitTheBall while the
		/// item is knocked back. It then crossfades to Sit, and 1.5 s later it is asked to load the
		/// next level.
		/// </summary>
		public virtual IEnumerator endSequence (){
			//freeze input
			Camera.main.SendMessage("enableInput", false);

            int ballIndex = UnityEngine.Random.Range(0, this.items.Length);
			Vector3 startCamPos = Camera.main.transform.position;
            Vector3 targetCamPos = new Vector3(this.items[ballIndex].transform.position.x, startCamPos.y, startCamPos.z);

            Vector3 changeCam = targetCamPos - startCamPos;
            float cTime = Time.deltaTime;
            float d = 2.0f;
            float startCamSize = Camera.main.orthographicSize;
            float endCamSize = 5f;
            float changeSize = endCamSize - startCamSize;

			// Bumping camID makes a still-running cameraPanIn stop at its next check instead of
			// fighting this pan.
			camID++;
			while(cTime < d)
			{
				Camera.main.transform.position = Tween.QuadInOut(cTime, startCamPos, changeCam, d);
				Camera.main.orthographicSize = Tween.QuadInOut(cTime, startCamSize, changeSize, d);
				
				cTime+=Time.deltaTime;
				yield return null;
			}

			// Snaps to the exact end values, because the loop's last frame stops short of d.
			Camera.main.transform.position = targetCamPos;
			Camera.main.orthographicSize = endCamSize;
			
			//puzzle pop
			this.items[ballIndex].rigidbody.isKinematic = false;
			this.items[ballIndex].collider.enabled = true;
			
			var dragObject = this.items[ballIndex].GetComponent(typeof(DragObject)) as DragObject;
			if (dragObject != null) dragObject.enabled = false;
			
			if (AudioManager.Instance != null) AudioManager.Instance.PlayOneShot("sfx/knockDownDisk", 1f);
			this.items[ballIndex].rigidbody.AddForceAtPosition(Vector3.right*0.5f, this.items[ballIndex].transform.position + Vector3.right + Vector3.up, ForceMode.Impulse);
			yield return new WaitForSeconds(0.25f);
			this.items[ballIndex].rigidbody.AddForceAtPosition(Vector3.left, this.items[ballIndex].transform.position + Vector3.right + Vector3.up, ForceMode.Impulse);
			
			yield return new WaitForSeconds(0.75f);
	
			//cat hit DISK
			GameObject caterpillar = GameObject.FindGameObjectWithTag("Caterpillar");
			CaterpillarAI caterpillarScript = caterpillar.GetComponent(typeof(CaterpillarAI)) as CaterpillarAI;
			Animation anim = caterpillar.GetComponent(typeof(Animation)) as Animation;
			GameObject bodyGO = caterpillar.transform.Find("Cat_Body").gameObject;
			Renderer bodyRenderer = bodyGO.renderer;
			dragObject.dynamicShadow.SetActive(false);
			
			anim.Play("HitTheBall", PlayMode.StopAll);
			anim["HitTheBall"].speed = 1f;
			this.items[ballIndex].rigidbody.AddForceAtPosition(Vector3.back*7.0f + Vector3.right, this.items[ballIndex].transform.position + Vector3.up*2.5f, ForceMode.Impulse);
			this.items[ballIndex].rigidbody.AddTorque(Vector3.back*10.0f, ForceMode.Impulse);			
				
			// The caterpillar is moved onto the item, turned to face opposite the item's yaw and
			// stepped back 2.305 units. Its body and shadows stay hidden for one frame while it
			// jumps there.
			caterpillar.transform.position = this.items[ballIndex].transform.position;
			
			float rot = this.items[ballIndex].transform.eulerAngles.y +180f;
			Vector3 v3Temp = caterpillar.transform.eulerAngles;
			v3Temp.y = rot;
			caterpillar.transform.eulerAngles = v3Temp;
			caterpillar.transform.Translate(Vector3.forward*-2.305f);
			bodyRenderer.enabled = false;
			caterpillar.SendMessage("switchShadows", false);
			yield return null;
			
			bodyRenderer.enabled = true;
			caterpillar.SendMessage("switchShadows", true);
			yield return new WaitForSeconds(0.2f);
			
			anim.CrossFade("Sit", 0.4f);

			caterpillar.SendMessage("makeObjOfInterestNull");
						
			yield return new WaitForSeconds(1.5f);
			caterpillar.SendMessage("loadNextLevel");
		}
		
		/// <summary>
		/// Every frame, keeps balloonTransform 0.4 units toward -z from refTransform. The loop
		/// never ends on its own, so it runs until stopped or until its object is disabled or
		/// destroyed.
		/// </summary>
		public virtual IEnumerator updateBalloonPos (Transform refTransform, Transform balloonTransform){
			while (true) {
				balloonTransform.position = refTransform.position + Vector3.back*0.4f;
				yield return null;
			}
		}
		
		/// <summary>
		/// Eases the item's y from 0 to 1 over 0.3 s, then back down to 0 with an ease-in, and
		/// finally forces y to 0. x and z are read again each frame, so other movement is kept.
		/// </summary>
		public virtual IEnumerator jumpItem (Transform itemTransform){
			float startValue = 0;
			float changeInValue = 1;
			float time = Time.deltaTime;
			float duration = 0.3f;
			Vector3 itemPos;
		
			
			while(time < duration)
			{
				itemPos = itemTransform.position;
				itemPos.y = Tween.QuadOut(time, startValue, changeInValue, duration);
				itemTransform.position = itemPos;
				time += Time.deltaTime;
				yield return null;
			}
			
			startValue = changeInValue;
			changeInValue = -changeInValue;
			
			time = 0;
			while(time < duration)
			{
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
		
		/// <summary>
		/// Spins the yaw from its current value to 675 degrees over one second, then sets it to
		/// -45. Since 675 - 720 = -45, the final snap shows no jump.
		/// </summary>
		public virtual IEnumerator rotateItem (Transform itemTransform){
			float startValue = itemTransform.eulerAngles.y;
			float changeInValue = -startValue + 675;
			float time = Time.deltaTime;
			float duration = 1;
			Vector3 angles;
		
			while(time < duration)
			{
				angles = itemTransform.eulerAngles;
				angles.y = Tween.QuadInOut(time, startValue, changeInValue, duration);
				itemTransform.eulerAngles = angles;
				time += Time.deltaTime;
				yield return null;
			}
			
			angles = itemTransform.eulerAngles;
			angles.y = -45;
			itemTransform.eulerAngles = angles;
		}
		
		public virtual void shuffleArray (List<GameObject> refList){
			for (int i = 0; i < refList.Count; i++) 
			{
				int r = UnityEngine.Random.Range(0, refList.Count);
				
				GameObject v = refList[i];
				refList[i] = refList[r];
				refList[r] = v;
			}	
		}
		
		/// <summary>
		/// Swaps each position with a random position from the whole array, working in place.
		/// </summary>
		public virtual void shuffleArray (GameObject[] refArray){
			for (int i = 0; i < refArray.Length; i++) 
			{
				int r = UnityEngine.Random.Range(0, refArray.Length);
				
				GameObject v = refArray[i];
				refArray[i] = refArray[r];
				refArray[r] = v;
			}	
		}
		
		public virtual void shuffleArray (int[] refArray){
			for (int i = 0; i < refArray.Length; i++) 
			{
				int r = UnityEngine.Random.Range(0, refArray.Length);
				
				int v = refArray[i];
				refArray[i] = refArray[r];
				refArray[r] = v;
			}	
		}
		
		private int wiggleID;
		/// <summary>
		/// Repeatedly eases the rotation toward random targets within 3 degrees of the starting
		/// angles, each leg lasting 0.05 to 0.1 s. stopWiggle, or a newer startWiggle, bumps
		/// wiggleID to end the loop. After 100 legs the loop bumps wiggleID itself.
		/// </summary>
		public virtual IEnumerator startWiggle (Transform refTransform){
			float wiggleAmount = 3f;

			wiggleID++;
			int internalID = wiggleID;
			
			Vector3 initValue = Geometry.EulerAnglesToHumanAngles(refTransform.eulerAngles);
			Vector3 startValue;
			Vector2 randomCircleValue;
			Vector3 targetValue;
			Vector3 changeInValue;
			float time;
			float duration;
			int ehb = 0; //emergency halting break
			
			while (wiggleID == internalID)
			{
				ehb++;
				time = 0.0167f;
				startValue = Geometry.EulerAnglesToHumanAngles(refTransform.eulerAngles);
				
				randomCircleValue = UnityEngine.Random.insideUnitCircle*wiggleAmount; //delta in degrees
				targetValue = new Vector3(randomCircleValue.x, 0, randomCircleValue.y) + initValue;
				changeInValue = targetValue - startValue;
				duration = UnityEngine.Random.Range(0.05f, 0.1f);
				while(time < duration && wiggleID == internalID)
				{

					refTransform.eulerAngles = Tween.QuadInOut(time, startValue, changeInValue, duration);
					
					time += Time.deltaTime;
					yield return null;
				}
				if (ehb > 100) wiggleID++;
			}
		}
		
		public virtual void stopWiggle (){
			wiggleID++;
		}
		
		private int camID;
		/// <summary>
		/// Moves the camera 6 units left of its placed position and eases it back over 4 seconds.
		/// The final snap is skipped if endSequence has bumped camID in the meantime.
		/// </summary>
		public virtual IEnumerator cameraPanIn (){
			camID++;
			int internalAnimID = camID;
			
			Transform cameraTransform = Camera.main.transform;
			float time = 0;
			float duration = 4;
			Vector3 startPos = cameraTransform.position - Vector3.right*6f;
			Vector3 targetPos = cameraTransform.position;
		
			while(time < duration && internalAnimID == camID)
			{
				cameraTransform.position = Tween.QuadInOut(time, startPos, targetPos-startPos, duration);
				
				time += Time.deltaTime;
				yield return null;
			}
			
			if (internalAnimID == camID) 
			{
				cameraTransform.position = targetPos;
			}
			
		}
		
		/// <summary>
		/// Returns the first position where gos holds go, or -1 if it is absent.
		/// </summary>
		public virtual int indexOf (GameObject go, GameObject[] gos){
			for (int i = 0; i < gos.Length; i++) 
			{
				if (gos[i] == go) return i;
			}
			
			return -1;
		}
		
		/// <summary>
		/// The pattern index shifts the texture offset along x and the color index along y, in
		/// steps of 0.333. Pattern 2 with color 1 gives an offset of (0.666, 0.333). Reading
		/// .material gives this renderer its own material instance, so changing one piece doesn't
		/// recolor the others.
		/// </summary>
		public virtual void setColorAndPattern (Renderer targetRenderer, int colorIndex, int patternIndex){
			Vector2 offset = new Vector2(patternIndex, colorIndex);
			targetRenderer.material.mainTextureOffset = offset * 0.333f;
		}
	}
