/*
 * Runs an endless loop of wagons, one per shape in MachinesGameController.allShapes, each carrying
 * its shape. Start clones the template wagon for each shape and lines the clones up from just past
 * the left screen edge. Update moves every wagon along x, wraps any wagon that passes a bound by
 * trainLength, and pulls wrapped loaded wagons forward. While a finger drags, it sets the speed;
 * on release the speed becomes the recent average and then eases back to -trainSpeed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Wagon {
	public Transform transform;
	public GameObject shape;
	public Transform wagonFront;
	public Transform wagonEnd;
	public Transform frontWheels;
	public Transform backWheels;
	
	public Wagon(Transform wagonTransform, GameObject shapeGO) {
		transform = wagonTransform;
		shape = shapeGO; // Shape as in the shape of the wagon's content, not the shape of the wagon itself
		wagonFront = wagonTransform.Find("WagonFront");
		wagonEnd = wagonTransform.Find("WagonEnd");
		frontWheels = wagonTransform.Find("Wheels1");
		backWheels = wagonTransform.Find("Wheels2");
	}
	
	/// <summary>
	/// Becomes true once the shape is parented elsewhere, as shapePutToHole does.
	/// </summary>
	public virtual bool IsEmpty() {
		return (shape.transform.parent != transform);
	}
	/// <summary>
	/// True while the front is left of the screen's right edge, including when it is off the left
	/// side.
	/// </summary>
	public virtual bool IsVisible()	{
		return Camera.main.WorldToScreenPoint(wagonFront.position).x < Screen.width;
	}
	
	public virtual void rotateWheels(float a) {
		frontWheels.Rotate(Vector3.back * a);
		backWheels.Rotate(Vector3.back * a);
	}
};

[System.Serializable]
public class ToyTrain : MonoBehaviour {
	public float wagonLength = 3.743f;
	public Transform firstWagonTransform;
	public Wagon[] wagons = null;
	public float trainSpeed = 1.0f;
	
	float trainLength;
	float visibleThreshold;
	
	List<GameObject> allShapes;
	
	bool dragging;
	float worldDragDelta;
	float targetTrainSpeed;
	float smoothVelocity;
	Vector3 initWorldTapPos;
	float distFromCamera;
	
	float worldFingerTravelled;
	float prevWorldFingerTravelled;
	
	int calculateAverageTrainSpeedID;
	
	List<float> speeds;
	
	
	public virtual void Start () {
		
		MachinesGameController machinesGame = FindObjectOfType(typeof(MachinesGameController)) as MachinesGameController;
		allShapes = machinesGame.allShapes;
		trainLength = allShapes.Count * wagonLength;
		wagons = new Wagon[allShapes.Count];
		

		int i = 0;
		Transform wagonEndTransform = firstWagonTransform.Find("WagonEnd");
		float wagonEndTransformDist = (wagonEndTransform.position-firstWagonTransform.position).magnitude;
		
		while(Camera.main.WorldToScreenPoint((-i*wagonLength + wagonEndTransformDist)*Vector3.right).x > 0) i++;
		
		// The loop above steps one wagonLength left until the wagon-end point on the world x axis
		// is off screen. Half a wagon is added to give the left wrap bound, and its negation plus
		// 0.5 gives the right bound.
		visibleThreshold = -i*wagonLength + wagonEndTransformDist + wagonLength*0.5f;
		Transform newWagonTransform;
		
		for(i = 0; i < allShapes.Count; i++){
			newWagonTransform = Instantiate(firstWagonTransform) as Transform;
			Vector3 newWagonPosition = newWagonTransform.position;
			newWagonPosition.z = transform.position.z;
			newWagonTransform.position = newWagonPosition;
			
			wagons[i] = new Wagon(newWagonTransform, allShapes[i]);
			
			wagons[i].shape.transform.SetParent(wagons[i].transform);
			// The shape's world height becomes its local height in the wagon, and its Start runs
			// again by message.
			wagons[i].shape.transform.localPosition = Vector3.zero + Vector3.up * wagons[i].shape.transform.position.y;
			wagons[i].shape.SendMessage("Start");
			
			newWagonPosition = wagons[i].transform.position;
			// Wagons sit one wagonLength apart from the left bound, so the chain spans exactly
			// trainLength.
			newWagonPosition.x = visibleThreshold + i*wagonLength;
			wagons[i].transform.position = newWagonPosition;
		}
		
		Destroy(firstWagonTransform.gameObject);
	}
	
	public virtual void Update () {
		
		// Undragged speed eases toward -trainSpeed (leftward) over about 0.3 s; zeroing
		// smoothVelocity while dragging makes easing restart fresh on release.
		if(!dragging) targetTrainSpeed = Mathf.SmoothDamp(targetTrainSpeed, -trainSpeed, ref smoothVelocity, 0.3f);
		else smoothVelocity = 0;
		
		for(var i = 0; i < wagons.Length; i++){
			
			Vector3 wagonPosition = wagons[i].transform.position;
			wagonPosition.x = wagons[i].transform.position.x + targetTrainSpeed*Time.deltaTime;
			wagons[i].transform.position = wagonPosition;
			wagons[i].rotateWheels(targetTrainSpeed*100.0f*Time.deltaTime);
			
			// Shifting by the whole trainLength keeps the spacing between wagons intact.
			while(wagons[i].transform.position.x > -visibleThreshold + 0.5f) {
				wagonPosition = wagons[i].transform.position;
				wagonPosition.x = wagons[i].transform.position.x - trainLength;
				wagons[i].transform.position = wagonPosition;
			}
			
			while(wagons[i].transform.position.x < visibleThreshold){
				wagonPosition = wagons[i].transform.position;
				wagonPosition.x = wagons[i].transform.position.x + trainLength;
				wagons[i].transform.position = wagonPosition;
				
				// Only below 1.2 times cruise speed, and only if its shape is still aboard: the
				// rightmost loaded or visible wagon is found by scanning leftward from the
				// second-last wagon by x. Every wagon after it moves one wagonLength right, and
				// the wrapped wagon takes the freed slot.
				if(Mathf.Abs(targetTrainSpeed) < Mathf.Abs(trainSpeed*1.2f) && !wagons[i].IsEmpty()) {
					int[] sortedIndexes = getSortedIndexesOfWagons();
					
					int insertIndex = -1;
					// insertIndex stays at -1 when no wagon matches, and the indexing that follows
					// would then go out of range.
					for(var k = sortedIndexes.Length - 2; k > -1; k--) {
						if(!wagons[sortedIndexes[k]].IsEmpty() || wagons[sortedIndexes[k]].IsVisible()) {
							insertIndex = k + 1;
							break;
						}
					}
					
					Vector3 frontPos = wagons[sortedIndexes[insertIndex]].transform.position;
					for(var k = insertIndex; k < sortedIndexes.Length; k++){
						Vector3 shiftedPosition = wagons[sortedIndexes[k]].transform.position;
						shiftedPosition.x = wagons[sortedIndexes[k]].transform.position.x + wagonLength;
						wagons[sortedIndexes[k]].transform.position = shiftedPosition;
					}
					
					wagons[i].transform.position = frontPos;
				}
			}
		}
	}
	
	/// <summary>
	/// Bubble sort of indexes by ascending x: x values 4, -2 and 1 give 1, 2, 0.
	/// </summary>
	public virtual int[] getSortedIndexesOfWagons() {
		int[] sortedIndexes = new int[wagons.Length];
		
		var i = 0;
		var j = 0;
		
		for(i = 0; i < sortedIndexes.Length; i++) sortedIndexes[i] = i;
		
		for(i = 0; i < wagons.Length - 1; i++) {
			for(j = 0; j < sortedIndexes.Length - 1; j++) {
				if(wagons[sortedIndexes[j]].transform.position.x > wagons[sortedIndexes[j+1]].transform.position.x) {
					var temp = sortedIndexes[j];
					sortedIndexes[j] = sortedIndexes[j+1];
					sortedIndexes[j+1] = temp;
				}
			}
		}
		
		return sortedIndexes;
	}
	
	/// <summary>
	/// The touch only fixes the depth; re-projecting the screen position at that depth puts later
	/// drag points on the same plane.
	/// </summary>
	public virtual void OnFingerDown(ArgumentTouch argumentTouch) {
		initWorldTapPos = argumentTouch.touch.worldPosition;
		distFromCamera = (initWorldTapPos - Camera.main.transform.position).magnitude;
		
		initWorldTapPos = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, distFromCamera));
		
		worldFingerTravelled = 0;
		prevWorldFingerTravelled = 0;
		
		dragging = true;
		
		StartCoroutine(calculateAverageTrainSpeed(0.1f)); // Interval is for how long the average should be calculated
	}
	
	public virtual void OnFingerDrag(ArgumentTouch argumentTouch) {
		Vector3 fingerWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, distFromCamera));
		
		worldFingerTravelled = fingerWorldPos.x - initWorldTapPos.x;
		worldDragDelta = worldFingerTravelled - prevWorldFingerTravelled;
		prevWorldFingerTravelled = worldFingerTravelled;
		
		// Finger x movement since the last drag event divided by the frame time.
		targetTrainSpeed = worldDragDelta/Time.deltaTime;
	}
	
	public virtual void OnFingerUp(ArgumentTouch argumentTouch) {
		dragging = false;
		
		calculateAverageTrainSpeedID += 1; // Kill the coroutine by increasing the id
		
		targetTrainSpeed = getAverageValue(speeds);
	}
	
	/// <summary>
	/// Each frame appends the current speed and frame time, then trims the oldest samples until the
	/// kept frames total no more than interval. The loop runs until the shared id changes.
	/// </summary>
	public virtual IEnumerator calculateAverageTrainSpeed(float interval) { // Works by saving list over speeds currently calculated in Update()
		calculateAverageTrainSpeedID += 1;
		int internalID = calculateAverageTrainSpeedID;
		
		speeds = new List<float>();
		var deltaTimes = new List<float>();
		
		var i = 0;
		float sum = 0;
		
		while(calculateAverageTrainSpeedID == internalID){
			speeds.Add(targetTrainSpeed);
			deltaTimes.Add(Time.deltaTime);
			
			sum = 0;
			i = deltaTimes.Count - 1;
			
			// With interval 0.1 and four 0.03 s frames, the sum reaches 0.12 at index 0, so one
			// sample is dropped and three remain.
			while(i > -1) {
				sum += deltaTimes[i];
				
				if(sum > interval) {
					break;
				}
				i--;
			}
			
			if(i > -1){
				speeds.RemoveRange(0, i+1); // Remove the overflowing speeds, "+1" is to make up for the difference( 1 <[Arrays start at 0, meaning:] mathematically - 1> 1 ), "i" or the deltaTimes[] index is "lower"
				deltaTimes.RemoveRange(0, i+1);
			}
			
			yield return null;
		}
		
	}
	
	public virtual float getAverageValue(List<float> floatList) {
		float sum = 0.0f;
		
		for(var i = 0; i < floatList.Count; i++) {
			sum += floatList[i];
		}
		
		return sum/floatList.Count;
	}
}
