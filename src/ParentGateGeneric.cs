/*
 * Shows a parent gate dialog that asks for a two-finger swipe in a randomly chosen direction.
 * Start picks the direction and announces it with an instructionRolled message. It then animates
 * the panel in and registers with UIMenu, and OnDestroy unregisters. Update handles single taps: a
 * tap on the panel wobbles it and a tap outside closes it. A second finger landing starts gesture
 * tracking, where a matching swipe sends gatePassed to the same object and anything else wobbles
 * the panel.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ParentGateGeneric : MonoBehaviour {

	public 		RectTransform	panelRectTransform;
	private 	Camera	cam;
	private 	GateInstructionType instructionType;
	/// <summary>
	/// Static, so the no-repeat rule in rollInstruction holds across every gate instance.
	/// </summary>
	public static int lastRoll;
	private float lastTrackingTime;
	private int	trackingSwipeGestureID;
	/// <summary>
	/// Gesture counter captured at touch start; if a two-finger gesture begins before the finger
	/// lifts, the counter moves on and the tap is ignored.
	/// </summary>
	private int	touchID;
	private bool fingerStartedOverPanel;

	/// <summary>
	/// Bumped by each wobble so a newer wobble stops an older one.
	/// </summary>
	private int wobbleID;

	public virtual void Start()
	{
		cam = ObjectFinding.FindTopParent(transform).gameObject.camera;
		rollInstruction();
		StartCoroutine(animateIn());
		
		UIMenu.Instance.RegisterDialogue(gameObject);
	}

	// Roll a number between 0 and 3, store it in lastRoll.
	// 0 = left, 1 = down, 2 = right, 3 = up
	public virtual void rollInstruction()
	{
		while(lastRoll == (lastRoll = Random.Range(0, 4))){};
		// The loop above compares the old lastRoll with a fresh roll from 0 to 3 and repeats until
		// they differ, so the same direction never comes twice in a row.
		switch(lastRoll)
		{
			case 0:
				instructionType = GateInstructionType.Left;
				break;
			case 1:
				instructionType = GateInstructionType.Down;
				break;
			case 2:
				instructionType = GateInstructionType.Right;
				break;
			default:
				instructionType = GateInstructionType.Up;
				break;
		}
		// Lets other components on this object show the direction.
		gameObject.SendMessage("instructionRolled", instructionType);
	}

	public virtual void Update()
	{
		if(Input.touchCount == 1)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				touchID = trackingSwipeGestureID;
				fingerStartedOverPanel = RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam);
			}
			// A tap counts only if it starts and ends on the same side of the panel; a drag across
			// the edge does nothing.
			if(Input.GetTouch(0).phase == TouchPhase.Ended && touchID == trackingSwipeGestureID){
				if(RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam) && fingerStartedOverPanel)
					panelTapped();
				if(!RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, Input.GetTouch(0).position, cam) && !fingerStartedOverPanel)
					fadeTapped();
			}
		}
		if(Input.touchCount == 2) 
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
				StartCoroutine(trackSwipeGesture());
		}
	}
	
	public virtual void panelTapped()
	{
		print ("Panel tapped");
		StartCoroutine(wobbleDialogue());
	}
	
	public virtual void fadeTapped()
	{
		print("FadeTapped");
		Destroy(gameObject);
	}
	
	public virtual void OnDestroy()
	{
		UIMenu.Instance.UnregisterDialogue(gameObject);
	}

	public virtual IEnumerator trackSwipeGesture()
	{
		// Invalidates any pending single tap.
		trackingSwipeGestureID++;
		Vector2 delta1 = Vector2.zero,
				delta2 = Vector2.zero;
		Vector2 touch1InitPosition = Input.GetTouch(0).position,
				touch2InitPosition = Input.GetTouch(1).position;
		// The deltas keep the last values seen while both fingers are down.
		while(Input.touchCount == 2)
		{
			lastTrackingTime = Time.time;
			delta1 = Input.GetTouch(0).position - touch1InitPosition;
			delta2 = Input.GetTouch(1).position - touch2InitPosition;
			yield return null;
		}
		GateInstructionType performedSwipeGesture1 = evaluateGesture(delta1),  
							performedSwipeGesture2 = evaluateGesture(delta2);
		// Waits for every finger to lift so the release is not read as a new tap.
		while(Input.touchCount > 0)
		{
			lastTrackingTime = Time.time;
			yield return null;
		}
		
		// Both fingers must agree with each other and with the instruction, and Invalid never
		// matches because rolls only produce the four directions.
		if(performedSwipeGesture1 == performedSwipeGesture2 && performedSwipeGesture1 == instructionType)
			gatePassedSuccessfully();
		else 
			StartCoroutine(wobbleDialogue());
	}
	
	public virtual IEnumerator trackMouseGesture()
	{
		trackingSwipeGestureID++;
		Vector2 delta = Vector2.zero;
		Vector2 mouseInitPosition = Input.mousePosition;
		// Mouse variant: left and right buttons held together, judged on one delta.
		while(Input.GetMouseButton(0) && Input.GetMouseButton(1))
		{
			lastTrackingTime = Time.time;
			delta = Input.mousePosition - (Vector3)mouseInitPosition;
			yield return null;
		}
		GateInstructionType performedMouseGesture = evaluateGesture(delta);
		while(Input.GetMouseButton(0) || Input.GetMouseButton(1))
		{
			lastTrackingTime = Time.time;
			yield return null;
		}
		print("Required: "+instructionType+", Performed: "+performedMouseGesture+" (delta: "+delta+")");
		
		if(performedMouseGesture == instructionType)
			gatePassedSuccessfully();
		else 
			StartCoroutine(wobbleDialogue());
	}

	public virtual GateInstructionType evaluateGesture(Vector2 delta)
	{	
		// An axis wins only if it is over three times the other and at least 20% of screen height.
		// With a height of 1000, (-250, 50) gives Left, while (150, 40) passes the ratio but falls
		// under 200, so it is Invalid.
		if(Mathf.Abs(delta.x) > Mathf.Abs(delta.y*3))
		{
			if(Mathf.Abs(delta.x) < Screen.height*0.2f)
				return GateInstructionType.Invalid;
			if(delta.x < 0)
				return GateInstructionType.Left;
			else return GateInstructionType.Right;
		}
		else if(Mathf.Abs(delta.y) > Mathf.Abs(delta.x*3))
		{
			if(Mathf.Abs(delta.y) < Screen.height*0.2f)
				return GateInstructionType.Invalid;
			if(delta.y >= 0)
				return GateInstructionType.Up;
			else return GateInstructionType.Down;
		}
		return GateInstructionType.Invalid;
	}

	public virtual void gatePassedSuccessfully()
	{
		print ("Successfull!!!!!");
		gameObject.SendMessage("gatePassed");
	}

	public virtual IEnumerator wobbleDialogue()
	{
		wobbleID++;
		int internalID = wobbleID;
		float time = 0;
		float amount = 6;
		float startValue = amount;
		float duration = 0.75f;
		// Real time ignores Time.timeScale, so the wobble plays even while the game is paused.
		float initTime = Time.realtimeSinceStartup;
		while(time < duration && wobbleID == internalID)
		{
			// Amplitude comes from a start of 6 and a change of -6 over 0.75 s, while sin(time*40)
			// swings the panel sideways.
			amount = Tween.Linear(time, startValue, -startValue,duration);
			panelRectTransform.anchoredPosition = new Vector2(Mathf.Sin(time*40)*amount, panelRectTransform.anchoredPosition.y);
			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}
		// Recentres only if no newer wobble has taken over.
		if(wobbleID == internalID)
			panelRectTransform.anchoredPosition = new Vector2(0, panelRectTransform.anchoredPosition.y);
	}

	public virtual IEnumerator animateIn()
	{
		float time = 0, initTime = Time.realtimeSinceStartup;
		Vector3 startScale = Vector3.one * 0.75f;
		Vector3 changeInScale = Vector3.one - startScale;
		float duration = 0.3f;
		while(time < duration)
		{
			panelRectTransform.localScale = Tween.BackOut(time, startScale, changeInScale, duration);
			time = Time.realtimeSinceStartup - initTime;
			yield return null;
		}
		// The loop exits on a value just short of duration, so this snaps to full scale.
		panelRectTransform.localScale = Vector3.one;
	}
}
