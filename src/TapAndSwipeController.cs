/*
 * Routes each frame's touches and left-mouse input either to UI elements or to scene objects,
 * using SendMessage calls. Update tries the UI first: a single touch or mouse press that starts
 * over a GraphicRaycaster hit claims that element. The element then gets OnFingerDown,
 * OnFingerDrag, OnFingerUp and, if released inside its rect, OnFingerUpAsButton. Otherwise touches
 * are tracked per fingerId and raycast into the scene, sending finger events with an ArgumentTouch
 * to the hit object and TouchGesture events to this object; mouse input follows a similar path.
 * Coroutines sample positions every 0.05 seconds to give smoothed deltas, and the last registered
 * UI element gets tappedOutside on Escape or on a scene press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;

[System.Serializable]
public class TapAndSwipeController : MonoBehaviour
{
	private GameObject tappedButton;
	/// <summary>
	/// Length of every per-finger array; Update ignores touches whose fingerId is at or above this
	/// value, so with 2 a finger with fingerId 2 gets no events.
	/// </summary>
	private int supportedTouches = 2;
	/// <summary>
	/// Latest Touch per fingerId, copied in Update and read by calculateSmoothDelta.
	/// </summary>
	private Touch[] touches;
	/// <summary>
	/// True from a finger's first handled frame until its Ended or Canceled phase; it also keeps
	/// that finger's delta coroutine looping.
	/// </summary>
	private bool[] activeTouches;
	/// <summary>
	/// Scene object hit when each finger began; it receives OnFingerDrag and OnFingerUp and is
	/// cleared when the finger lifts.
	/// </summary>
	private GameObject[] draggedGOs;
	/// <summary>
	/// Object, other than the dragged one, that each finger is currently over; it gets
	/// OnFingerOverPassed when it is replaced or left.
	/// </summary>
	private GameObject[] fingerOverGOs;
	/// <summary>
	/// Smoothed per-finger movement written by calculateSmoothDelta and copied into
	/// ArgumentTouch.delta.
	/// </summary>
	private Vector2[] fingerDeltaPositions;

	/// <summary>
	/// Event payloads created once in Start, one per fingerId, and refilled every frame.
	/// </summary>
	private ArgumentTouch[] argumentTouches;
	
	public string buttonTagName = "Button";

	public GameObject[] touchGestureExceptions;
	public GameObject exitConfirmDialoguePrefab;
	public GraphicRaycaster uiRaycaster;
	public Camera uiCamera;

	/// <summary>
	/// Static, so all instances share it; while false, Update handles no input.
	/// </summary>
	public static bool inputEnabled = true;

	/// <summary>
	/// Payload for mouse events; Update sets its fingerId to 10000 each time it fills it.
	/// </summary>
	private ArgumentTouch mouseArgumentTouch;
	/// <summary>
	/// Set on a left press with no touches and cleared on release; while set, both touch paths are
	/// skipped.
	/// </summary>
	private bool mouseControl;
	private GameObject mouseDragGO;
	private GameObject mouseOverGO;

	/// <summary>
	/// UI element claimed by the current touch or mouse press; while it is non-null, the scene
	/// touch path is skipped.
	/// </summary>
	private GameObject tappedUIElement;

	/// <summary>
	/// Used like a stack: only the last entry ever receives tappedOutside.
	/// </summary>
	public List<GameObject> registeredUIElements;
	
	RaycastHit hit;
	RaycastHit mouseHit;
	Ray mouseRay;

	private int i;
	
	/// <summary>
	/// Set when a touch releases a UI element and reset at the end of every Update, so it is true
	/// only for the rest of that frame.
	/// </summary>
	private bool setTappedButtonToNull;

	public void Awake () 
	{
		// Created here, before any Start runs, so other components registering from their Start
		// find a list.
		registeredUIElements = new List<GameObject>();
	}

	public void Start () 
	{
		// Array lengths come from supportedTouches at this point, so changing it later does not
		// resize them.
		touches = new Touch[supportedTouches];
		activeTouches = new bool[supportedTouches];
		draggedGOs = new GameObject[supportedTouches];
		fingerOverGOs = new GameObject[supportedTouches];
		fingerDeltaPositions = new Vector2[supportedTouches];
		argumentTouches = new ArgumentTouch[supportedTouches];

		mouseArgumentTouch = new ArgumentTouch();
		mouseArgumentTouch.touch = new ArtificialTouch();
		
		for(int i = 0; i < supportedTouches; i ++)
		{
			argumentTouches[i] = new ArgumentTouch();
			argumentTouches[i].touch = new ArtificialTouch();
		}

		// Needs an object tagged UICamera that has a Camera, otherwise GetComponent is called on
		// null; uiRaycaster is the first GraphicRaycaster found and may be null.
		uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		uiRaycaster = FindObjectOfType(typeof(GraphicRaycaster)) as GraphicRaycaster;
	}

	public void registerUIElementForTapOutsideEvents(GameObject go)
	{
		// Duplicates are ignored, so an object keeps its first place in the list.
		if(!registeredUIElements.Contains(go))
		{
			registeredUIElements.Add(go);
		}
	}

	public void unregisterUIElementsFromTapOutsideEvents(GameObject go)
	{
		if(registeredUIElements.Contains(go))
		{
			registeredUIElements.Remove(go);
		}
	}
		
	/// <summary>
	/// While finger n is active, every 0.05 s it stores the position change since the last sample,
	/// scaled by Time.deltaTime * 20; e.g. a 10 px move with deltaTime 0.016 gives 10 * 0.32 = 3.2.
	/// It ends at the next sample after Update clears activeTouches[n].
	/// </summary>
	public IEnumerator calculateSmoothDelta (int n)
	{
		Vector2 prevTouchPosition = touches[n].position;
		
		while(activeTouches[n])
		{
			fingerDeltaPositions[n] = touches[n].position-prevTouchPosition;
			fingerDeltaPositions[n] = fingerDeltaPositions[n] * (Time.deltaTime * 20f);
			
			prevTouchPosition = touches[n].position;
			
			yield return new WaitForSeconds(0.05f);
		}
	}

	/// <summary>
	/// Same sampling for the mouse; it ends once the button is released or any touch appears, and
	/// the position it reads only changes where Update writes it.
	/// </summary>
	public IEnumerator calculateMouseDelta()
	{
		Vector2 prevMousePosition = mouseArgumentTouch.touch.position;

		while(mouseControl && Input.touchCount == 0)
		{
			mouseArgumentTouch.delta = mouseArgumentTouch.touch.position - prevMousePosition;
			mouseArgumentTouch.delta = mouseArgumentTouch.delta * (Time.deltaTime * 20f);

			prevMousePosition = mouseArgumentTouch.touch.position;

			yield return new WaitForSeconds(0.05f);
		}
	}
		
	/// <summary>
	/// Disabling sends inputDisabled to each object tagged DraggedObject with the default
	/// SendMessage options, so Unity logs an error for any object that has no such method.
	/// </summary>
	public void enableInput(bool b)
	{
		// Logs the value from before this call changes it.
		print ("Input Enabled: " + inputEnabled);
		inputEnabled = b;
		
		GameObject[] gos;
		
		if(!b)
		{
			gos = GameObject.FindGameObjectsWithTag("DraggedObject");
			
			foreach(GameObject go in gos)
			{
				go.SendMessage("inputDisabled");
			}
		}
	}

	public void Update () 
	{
		if(inputEnabled)
		{
			// Escape sends tappedOutside to the most recently registered element.
			if(Input.GetKeyUp(KeyCode.Escape) && registeredUIElements.Count > 0)
			{
				registeredUIElements[registeredUIElements.Count-1].SendMessage("tappedOutside");
			}


			// UI path for exactly one finger; once a second finger is down, the claimed element
			// gets no drag or up events until all touches end.
			if(Input.touchCount == 1 && !mouseControl)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					// The first result of the UI raycast, if any, claims this finger.
					tappedUIElement = pointerOverUIObject(Input.GetTouch(0).position);

					if(tappedUIElement != null)
					{
						print("Tapped UI Element: " + tappedUIElement.name);
						tappedUIElement.SendMessage("OnFingerDown", Input.GetTouch(0).position, SendMessageOptions.DontRequireReceiver);
					}
				}

				if(tappedUIElement != null)
				{
					if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
					{
						tappedUIElement.SendMessage("OnFingerDrag", Input.GetTouch(0).position, SendMessageOptions.DontRequireReceiver);
					}

					if(Input.GetTouch(0).phase == TouchPhase.Ended)
					{
						tappedUIElement.SendMessage("OnFingerUp", Input.GetTouch(0).position, SendMessageOptions.DontRequireReceiver);
						// OnFingerUpAsButton is sent only when the release point is still inside
						// the element's RectTransform, so sliding off before lifting gives no
						// button press.
						if(RectTransformUtility.RectangleContainsScreenPoint((tappedUIElement.GetComponent(typeof(RectTransform)) as RectTransform), Input.GetTouch(0).position, uiCamera))
						{
							tappedUIElement.SendMessage("OnFingerUpAsButton", Input.GetTouch(0).position, SendMessageOptions.DontRequireReceiver);
						}

						setTappedButtonToNull = true;
						tappedUIElement = null;
						
					}
				}
			}
			

			if(Input.touchCount == 0 && !mouseControl)
			{
				// Drops any claim left over when no touches remain, e.g. after a multi-touch
				// release.
				tappedUIElement = null;
			}

			// Scene-object path. Arrays are indexed by fingerId n, argumentTouches too.
			if(Input.touchCount > 0 && tappedUIElement == null && !mouseControl)
			{
				for(i = 0; i < Input.touchCount; i ++)
				{
					int n = Input.GetTouch(i).fingerId;

					if(n < supportedTouches)
					{
						touches[n] = Input.GetTouch(i);
						activeTouches[n] = true;

						// One delta coroutine is started per Began, and it ends after
						// activeTouches[n] is cleared on Ended or Canceled.
						if(Input.GetTouch(i).phase == TouchPhase.Began)
						{
							StartCoroutine(calculateSmoothDelta(n));
						}

						if(Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled)
						{
							// Clearing the flag keeps the loop below from handling this finger and
							// ends its delta coroutine at its next sample.
							activeTouches[n] = false;

							// The ending touch is copied here because the loop below only visits
							// active fingers.
							argumentTouches[n].touch.deltaPosition = Input.GetTouch(i).deltaPosition;
							argumentTouches[n].touch.fingerId = Input.GetTouch(i).fingerId;
							argumentTouches[n].touch.phase = Input.GetTouch(i).phase;
							argumentTouches[n].touch.position = Input.GetTouch(i).position;

							if(draggedGOs[n] != null)
							{
								draggedGOs[n].SendMessage("OnFingerUp", argumentTouches[n]);
								
								// Uses the Camera on this GameObject; the release counts as a
								// button press only if the ray still hits the object the finger
								// went down on.
								Ray ray = camera.ScreenPointToRay(Input.GetTouch(i).position);
								
								if(Physics.Raycast(ray, out hit))
								{
									if(hit.transform.gameObject == draggedGOs[n])
									{
										draggedGOs[n].SendMessage("OnFingerUpAsButton", argumentTouches[n], SendMessageOptions.DontRequireReceiver);
									}
								}
							}

							// draggedGOs[n] is still set at this point, so a finger that began on
							// a non-exception object blocks its own TouchGestureEnd.
							if(isEveryDraggedGONullOrException())
							{
								gameObject.SendMessage("TouchGestureEnd", argumentTouches[n], SendMessageOptions.DontRequireReceiver);
							}

							if(fingerOverGOs[n] != null)
							{
								// The last smoothed delta goes with the release of the over
								// object.
								argumentTouches[n].delta = fingerDeltaPositions[n];
								fingerOverGOs[n].SendMessage("OnFingerOverPassed", argumentTouches[n], SendMessageOptions.DontRequireReceiver);
								fingerOverGOs[n] = null;
							}
							
							draggedGOs[n] = null;
						}
					}
				}

				// Second pass over fingerId slots rather than over Input touches, using the Touch
				// stored for each active finger.
				for(i = 0; i < supportedTouches; i ++)
				{
					if(activeTouches[i])
					{
						argumentTouches[i].touch.deltaPosition = touches[i].deltaPosition;
						argumentTouches[i].touch.fingerId = touches[i].fingerId;
						argumentTouches[i].touch.phase = touches[i].phase;
						argumentTouches[i].touch.position = touches[i].position;

						argumentTouches[i].delta = fingerDeltaPositions[i];

						Ray ray = camera.ScreenPointToRay(touches[i].position);

						if(Physics.Raycast(ray, out hit))
						{
							GameObject go = hit.transform.gameObject;

							// On a press, the hit object becomes the finger's dragged object and
							// gets OnFingerDown, which requires a receiver; TouchGestureStart is
							// sent to this object either way.
							if(touches[i].phase == TouchPhase.Began)
							{
								argumentTouches[i].touch.worldPosition = hit.point;
								
								go.SendMessage("OnFingerDown", argumentTouches[i]);
								draggedGOs[i] = go;
								
								gameObject.SendMessage("TouchGestureStart", argumentTouches[i], SendMessageOptions.DontRequireReceiver);

								if(registeredUIElements.Count > 0)
								{
									registeredUIElements[registeredUIElements.Count-1].SendMessage("tappedOutside");
								}
							}
							else
							{
								// After the press, each frame a non-dragged hit gets OnFingerOver;
								// the previous over object gets OnFingerOverPassed only when the
								// hit object changes.
								if(go != draggedGOs[i])
								{
									argumentTouches[i].touch.worldPosition = hit.point;

									go.SendMessage("OnFingerOver", argumentTouches[i], SendMessageOptions.DontRequireReceiver);

									if(fingerOverGOs[i] != go)
									{
										if(fingerOverGOs[i] != null)
											fingerOverGOs[i].SendMessage("OnFingerOverPassed", argumentTouches[i], SendMessageOptions.DontRequireReceiver);
										
										fingerOverGOs[i] = go;
									}
								}
							}
						}
						else
						{
							// A press on empty space still starts a gesture, with no dragged
							// object.
							if(touches[i].phase == TouchPhase.Began)
							{
								draggedGOs[i] = null;
								
								gameObject.SendMessage("TouchGestureStart", argumentTouches[i], SendMessageOptions.DontRequireReceiver);

								if(registeredUIElements.Count > 0)
								{
									registeredUIElements[registeredUIElements.Count-1].SendMessage("tappedOutside");
								}
							}
							else
							{
								// Moving off every collider releases the over object.
								if(fingerOverGOs[i] != null)
								{
									fingerOverGOs[i].SendMessage("OnFingerOverPassed", argumentTouches[i], SendMessageOptions.DontRequireReceiver);
									fingerOverGOs[i] = null;
								}
							}
						}

						// Sent on the press frame too, right after OnFingerDown.
						if(draggedGOs[i] != null)
							draggedGOs[i].SendMessage("OnFingerDrag", argumentTouches[i], SendMessageOptions.DontRequireReceiver);

						// Returns true only if every non-null dragged object is an exception.
						if(isEveryDraggedGONullOrException())
						{
							// Sent once per active finger, so two fingers on empty space send it
							// twice per frame.
							gameObject.SendMessage("TouchGestureDragging", argumentTouches[i], SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
			
			// A mouse press is taken only when there are no touches, and it switches to mouse
			// control until release.
			if(Input.GetMouseButtonDown(0) && Input.touchCount == 0)
			{
				mouseControl = true;

				mouseArgumentTouch.touch.deltaPosition.x = Input.GetAxis ("Mouse X");
				mouseArgumentTouch.touch.deltaPosition.y = Input.GetAxis ("Mouse Y");
				// 10000 marks the payload as the mouse and is well above any fingerId the touch
				// arrays accept.
				mouseArgumentTouch.touch.fingerId = 10000;
				mouseArgumentTouch.touch.phase = TouchPhase.Began;
				mouseArgumentTouch.touch.position = Input.mousePosition;

				StartCoroutine(calculateMouseDelta());

				// UI hits take priority; the scene raycast runs only when no UI element is under
				// the pointer.
				tappedUIElement = pointerOverUIObject(Input.mousePosition);

				if(tappedUIElement != null)
				{
					print("Clicked on: " + tappedUIElement.name);
					// UI receivers get the screen position as a Vector2, while scene receivers get
					// the ArgumentTouch.
					tappedUIElement.SendMessage("OnFingerDown", mouseArgumentTouch.touch.position, SendMessageOptions.DontRequireReceiver);
				}
				else
				{

					mouseRay = camera.ScreenPointToRay(Input.mousePosition);
					
					if(Physics.Raycast(mouseRay, out hit))
					{
						mouseArgumentTouch.touch.worldPosition = hit.point;
						
						mouseDragGO = hit.transform.gameObject;
						mouseDragGO.SendMessage("OnFingerDown", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);
						
						gameObject.SendMessage("TouchGestureStart", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);
						
						if(registeredUIElements.Count > 0)
						{
							registeredUIElements[registeredUIElements.Count-1].SendMessage("tappedOutside");
						}
					}
					else
					{
						gameObject.SendMessage("TouchGestureStart", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);
						
						if(registeredUIElements.Count > 0)
						{
							registeredUIElements[registeredUIElements.Count-1].SendMessage("tappedOutside");
						}
					}
				}
			}

			// Also runs on the press frame, after the block above, so OnFingerDrag follows
			// OnFingerDown in the same frame.
			if(Input.GetMouseButton(0) && mouseControl)
			{
				mouseArgumentTouch.touch.deltaPosition.x = Input.GetAxis ("Mouse X");
				mouseArgumentTouch.touch.deltaPosition.y = Input.GetAxis ("Mouse Y");
				mouseArgumentTouch.touch.fingerId = 10000;

				// On the press frame the UI element is looked up again and the phase stays Began.
				if(Input.GetMouseButtonDown(0))
				{
					tappedUIElement = pointerOverUIObject(Input.mousePosition);
					mouseArgumentTouch.touch.phase = TouchPhase.Began;

					if(tappedUIElement != null)
					{
						print ("ClickedOnUI: " + tappedUIElement.name);
					}
				}
				else
				{
					mouseArgumentTouch.touch.phase = TouchPhase.Moved;
				}

				mouseArgumentTouch.touch.position = Input.mousePosition;

				if(tappedUIElement != null)
				{
					tappedUIElement.SendMessage("OnFingerDrag", mouseArgumentTouch.touch.position, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					// TouchGestureDragging is sent in both branches; unlike the touch path,
					// touchGestureExceptions is not checked here.
					if(mouseDragGO != null)
					{
						mouseDragGO.SendMessage("OnFingerDrag", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);
						gameObject.SendMessage("TouchGestureDragging", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						gameObject.SendMessage("TouchGestureDragging", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);
					}
				}

				// Over tracking follows the touch rules, and it runs even while a UI element is
				// claimed.
				mouseRay = camera.ScreenPointToRay(Input.mousePosition);
				
				if(Physics.Raycast(mouseRay, out hit))
				{
					GameObject go = hit.transform.gameObject;
					
					if(go != mouseDragGO)
					{
						mouseArgumentTouch.touch.worldPosition = hit.point;

						go.SendMessage("OnFingerOver", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);

						if(mouseOverGO != go)
						{
							if(mouseOverGO != null)
								mouseOverGO.SendMessage("OnFingerOverPassed", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);

							mouseOverGO = go;
						}
					}
				}
				else
				{
					if(mouseOverGO != null)
					{
						mouseOverGO.SendMessage("OnFingerOverPassed", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);
						mouseOverGO = null;
					}
				}
			}
			
			// On release, UI elements get screen positions and scene objects get the
			// ArgumentTouch; TouchGestureEnd is sent whether or not an object was dragged.
			if(Input.GetMouseButtonUp(0) && mouseControl)
			{
				mouseArgumentTouch.touch.deltaPosition.x = Input.GetAxis ("Mouse X");
				mouseArgumentTouch.touch.deltaPosition.y = Input.GetAxis ("Mouse Y");
				mouseArgumentTouch.touch.fingerId = 10000;
				mouseArgumentTouch.touch.phase = TouchPhase.Ended;
				mouseArgumentTouch.touch.position = Input.mousePosition;

				if(tappedUIElement != null)
				{
					tappedUIElement.SendMessage("OnFingerUp", mouseArgumentTouch.touch.position, SendMessageOptions.DontRequireReceiver);

					if(RectTransformUtility.RectangleContainsScreenPoint((tappedUIElement.GetComponent(typeof(RectTransform)) as RectTransform), Input.mousePosition, uiCamera))
					{
						tappedUIElement.SendMessage("OnFingerUpAsButton", mouseArgumentTouch.touch.position, SendMessageOptions.DontRequireReceiver);
					}
				}
				else
				{
					if(mouseDragGO != null)
					{
						mouseDragGO.SendMessage("OnFingerUp", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);

						mouseRay = camera.ScreenPointToRay(Input.mousePosition);

						if(Physics.Raycast(mouseRay, out hit))
						{
							if(hit.transform.gameObject == mouseDragGO)
							{
								mouseDragGO.SendMessage("OnFingerUpAsButton", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);
							}
						}

						gameObject.SendMessage("TouchGestureEnd", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						gameObject.SendMessage("TouchGestureEnd", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);
					}

					// The over object gets OnFingerOverPassed only on this branch, but it is
					// cleared on both.
					if(mouseOverGO != null)
						mouseOverGO.SendMessage("OnFingerOverPassed", mouseArgumentTouch, SendMessageOptions.DontRequireReceiver);

				}
				

				// Clearing mouseControl ends calculateMouseDelta at its next sample and lets
				// touches be handled again.
				mouseDragGO = null;
				mouseOverGO = null;
				mouseControl = false;
			}
		}

		setTappedButtonToNull = false;
	}
	
	#region PublicVariablesFunctions 
	
	/// <summary>
	/// Among objects tagged buttonTagName whose GUITexture contains the first touch, returns the
	/// one with the largest z; on equal z the first found is kept. It reads Input.GetTouch(0), so
	/// it needs an active touch.
	/// </summary>
	public GameObject tappedOnButton()
	{
		GameObject topButton = null;
		GameObject[] buttons = GameObject.FindGameObjectsWithTag(buttonTagName);

		foreach(GameObject go in buttons)
		{
			if(go.guiTexture.HitTest(Input.GetTouch(0).position))
			{
				if(topButton != null)
				{
					if(go.transform.position.z > topButton.transform.position.z)
					{
						topButton = go;
					}
				}
				else
				{
					topButton = go;
				}
			}
		}
		
		return topButton;
	}
	
	/// <summary>
	/// Same search using the mouse position.
	/// </summary>
	public GameObject clickedOnButton()
	{
		GameObject topButton = null;
		GameObject[] buttons = GameObject.FindGameObjectsWithTag(buttonTagName);
		
		foreach(GameObject go in buttons)
		{
			if(go.guiTexture.HitTest(Input.mousePosition))
			{
				if(topButton != null)
				{
					if(go.transform.position.z > topButton.transform.position.z)
					{
						topButton = go;
					}
				}
				else
				{
					topButton = go;
				}
			}
		}
		
		return topButton;
	}

	/// <summary>
	/// An empty or all-null array gives true; e.g. {null, exception} gives true and {null, other}
	/// gives false.
	/// </summary>
	public bool isEveryDraggedGONullOrException()
	{
		foreach(GameObject go in draggedGOs)
		{
			if(go != null)
			{
				if(isObjectException(go))
				{
					continue;
				}
				else
				{
					return false;
				}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Linear comparison of references against touchGestureExceptions.
	/// </summary>
	public bool isObjectException(GameObject go)
	{
		foreach(GameObject exception in touchGestureExceptions)
		{
			if(go == exception)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Appends go unless it is already present, by rebuilding the array, so the public array
	/// reference changes on each add.
	/// </summary>
	public void addGOToTouchGestureExceptions(GameObject go)
	{
		foreach(GameObject g in touchGestureExceptions)
		{
			if(g == go) 
			{
				return;
			}
		}
		
		List<GameObject> exceptions = new List<GameObject>(touchGestureExceptions);
		exceptions.Add(go);
		touchGestureExceptions = exceptions.ToArray();
	}

	/// <summary>
	/// Queries only the GraphicRaycaster found in Start, so graphics under other raycasters are not
	/// seen.
	/// </summary>
	public bool isPointerOverUIObject(Vector2 screenPosition)
	{
		List<RaycastResult> results = new List<RaycastResult>();
		
		PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
		pointerEventData.position = screenPosition;
		
		uiRaycaster.Raycast(pointerEventData, results);
		
		return results.Count > 0;
	}

	/// <summary>
	/// Returns the first raycast result, or null when there is no raycaster or no hit; Update uses
	/// it to decide whether a press belongs to the UI.
	/// </summary>
	public GameObject pointerOverUIObject(Vector2 screenPosition)
	{
		if(uiRaycaster == null)
		{
			return null;
		}

		List<RaycastResult> results = new List<RaycastResult>();
		
		PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
		pointerEventData.position = screenPosition;
		
		uiRaycaster.Raycast(pointerEventData, results);

		if(results.Count > 0)
		{
			return results[0].gameObject;
		}
		else
		{
			return null;
		}
	}
	
	#endregion
}
