/*
 * Turns touches and the Fire1 mouse button into SendMessage events on objects under the pointer:
 * OnFingerDown, OnFingerDrag, OnFingerOver, OnFingerOverPassed, OnFingerUp and OnFingerUpAsButton.
 * Targets are found by raycasting from this object's camera against the UIDialogues layer, to
 * which Start moves every child. Optional tagged GUITexture buttons are checked first, and while
 * one is held the raycast touch path is skipped. Per-finger state lives in arrays indexed by
 * fingerId, and coroutines sample smoothed deltas every 0.05 s while a finger or the mouse is
 * down.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class UIInputController : MonoBehaviour
{
	/// <summary>
	/// Length of every per-finger array; touches whose fingerId is at or above it are ignored, e.g.
	/// with 3 only ids 0, 1 and 2 are tracked.
	/// </summary>
	public int supportedTouches = 3;
	public bool readGuiButtons;
	public string buttonTagName = string.Empty;
	/// <summary>
	/// Button under the current single touch or mouse press; while set, touch raycasts are skipped
	/// and mouse events go to it instead.
	/// </summary>
	private GameObject tappedButton;
	private Touch[] touches;
	/// <summary>
	/// Per finger, true from the frame the touch is seen until Ended or Canceled; that finger's
	/// delta coroutine keeps running while it stays true.
	/// </summary>
	private bool[] activeTouches;
	/// <summary>
	/// Object hit when the finger began; it gets OnFingerDrag every active frame and OnFingerUp on
	/// lift.
	/// </summary>
	private GameObject[] draggedGOs;
	/// <summary>
	/// Last object, other than the drag target, that the finger passed over; it gets
	/// OnFingerOverPassed when the finger leaves it or lifts.
	/// </summary>
	private GameObject[] fingerOverGOs;
	private Vector2[] fingerDeltaPositions;
	/// <summary>
	/// Created once in Start and reused, so receivers get the same instance every frame with its
	/// fields overwritten.
	/// </summary>
	private UIArgumentTouch[] argumentTouches;
	private int i;
	private int layerMask;
	private UIArgumentTouch mouseArgumentTouch;
	/// <summary>
	/// True from a Fire1 press with no touches until Fire1 is released; the touch paths stay off
	/// meanwhile.
	/// </summary>
	private bool mouseControl;
	private GameObject mouseDragGO;
	private GameObject mouseOverGO;
	private RaycastHit hit;
	private RaycastHit mouseHit;
	private Ray mouseRay;

	public virtual IEnumerator Start()
	{
		// Arrays are built here, so Update relies on Start having run for supportedTouches
		// entries.
		touches = new Touch[supportedTouches];
		activeTouches = new bool[supportedTouches];
		draggedGOs = new GameObject[supportedTouches];
		fingerOverGOs = new GameObject[supportedTouches];
		fingerDeltaPositions = new Vector2[supportedTouches];
		argumentTouches = new UIArgumentTouch[supportedTouches];
		mouseArgumentTouch = new UIArgumentTouch();
		mouseArgumentTouch.touch = new UIArtificialTouch();
		for (int i = 0; i < supportedTouches; i++)
		{
			argumentTouches[i] = new UIArgumentTouch();
			argumentTouches[i].touch = new UIArtificialTouch();
		}
		// Button lookup searches by this tag, so with no tag the button path is switched off.
		if (buttonTagName == string.Empty && readGuiButtons)
		{
			readGuiButtons = false;
			Debug.LogError("You have to specify tag of buttons you want this script to interact with (In the editor, on this GameObject, on this 'UIInputController' script Component)");
		}
		// NameToLayer gives -1 for an unknown layer; layerMask then stays 0 and no raycast can hit
		// anything.
		int indexOfUILayer = LayerMask.NameToLayer("UIDialogues");
		if (indexOfUILayer == -1)Debug.LogError("Layer 'UIDialogues' doesn't exist. You need to add 'UIDialogues' layer in editor");
else
		{
			Component[] allChildren = gameObject.GetComponentsInChildren(typeof(Transform));
			foreach (Component child in allChildren)
			{
				child.gameObject.layer = indexOfUILayer;
			}
			// Single-bit mask, e.g. layer 8 gives 256, used both for raycasts and for what this
			// camera draws.
			layerMask = 1 << indexOfUILayer;
			camera.cullingMask = layerMask;
		}
		// Waits one frame before sending enableInput false to the main camera; OnDestroy sends
		// true again.
		yield return null;
		Camera.main.SendMessage("enableInput", false);
	}

	public virtual void OnDestroy()
	{
		Camera.main.SendMessage("enableInput", true);
	}

	/// <summary>
	/// Every 0.05 s of real time, sets the finger's delta to its movement since the last sample
	/// times 20 times the latest frame time, which is floored at 0.0167. E.g. 6 pixels moved with a
	/// 0.02 s frame gives 6 × 0.4 = 2.4. The first sample is always zero.
	/// </summary>
	public virtual IEnumerator calculateSmoothDelta(int n)
	{
		Vector2 prevTouchPosition = touches[n].position;
		float deltaTime = 0.0167f;
		float prevTime = 0;
		float initTime = Time.realtimeSinceStartup;
		while (activeTouches[n])
		{
			fingerDeltaPositions[n] = touches[n].position - prevTouchPosition;
			fingerDeltaPositions[n] *= deltaTime * 20;
			prevTouchPosition = touches[n].position;
			prevTime = Time.realtimeSinceStartup - 0.0167f;
			// Waits out the rest of the 0.05 s window while tracking the last frame's duration, so
			// the active flag is only checked between windows.
			while ((Time.realtimeSinceStartup - initTime) < 0.05f)
			{
				deltaTime = Time.realtimeSinceStartup - prevTime;
				if (!(deltaTime >= 0.0167f))
				{
					deltaTime = 0.0167f;
				}
				prevTime = Time.realtimeSinceStartup;
				yield return null;
			}
			initTime = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// Same sampling as calculateSmoothDelta for the mouse, writing mouseArgumentTouch.delta; it
	/// stops once the button is released or any touch appears.
	/// </summary>
	public virtual IEnumerator calculateMouseDelta()
	{
		Vector2 prevMousePosition = mouseArgumentTouch.touch.position;
		float deltaTime = 0.0167f;
		float prevTime = 0;
		float initTime = Time.realtimeSinceStartup;
		while (mouseControl && Input.touchCount == 0)
		{
			mouseArgumentTouch.delta = mouseArgumentTouch.touch.position - prevMousePosition;
			mouseArgumentTouch.delta *= deltaTime * 20;
			prevMousePosition = mouseArgumentTouch.touch.position;
			prevTime = Time.realtimeSinceStartup - 0.0167f;
			while ((Time.realtimeSinceStartup - initTime) < 0.05f)
			{
				deltaTime = Time.realtimeSinceStartup - prevTime;
				if (!(deltaTime >= 0.0167f))
				{
					deltaTime = 0.0167f;
				}
				prevTime = Time.realtimeSinceStartup;
				yield return null;
			}
			initTime = Time.realtimeSinceStartup;
		}
	}

	public virtual void Update()
	{
		// Single-touch button path: Began picks the topmost button under the finger, Moved or
		// Stationary sends OnFingerDrag, and Ended sends OnFingerUp, plus OnFingerUpAsButton if
		// the finger is still inside it.
		if (readGuiButtons && Input.touchCount == 1 && !mouseControl)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				tappedButton = tappedOnButton();
				if (tappedButton != null)
				{
					tappedButton.SendMessage("OnFingerDown");
				}
			}
			if (tappedButton != null)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
				{
					tappedButton.SendMessage("OnFingerDrag");
				}
				if (Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					tappedButton.SendMessage("OnFingerUp");
					if (tappedButton.guiTexture.HitTest(Input.GetTouch(0).position))
					{
						tappedButton.SendMessage("OnFingerUpAsButton");
					}
					tappedButton = null;
				}
			}
		}
		// The first loop stores each touch by fingerId and handles lifts; the second sends events
		// for fingers still marked active, so a lifted finger gets no further drag that frame.
		if (Input.touchCount > 0 && tappedButton == null && !mouseControl)
		{
			i = 0;
			while (i < Input.touchCount)
			{
				int fingerId = Input.GetTouch(i).fingerId;
				if (fingerId < supportedTouches)
				{
					touches[fingerId] = Input.GetTouch(i);
					activeTouches[fingerId] = true;
					if (Input.GetTouch(i).phase == TouchPhase.Began)
					{
						// One delta coroutine per finger, started on Began and stopped when its
						// active flag clears on Ended or Canceled.
						StartCoroutine(calculateSmoothDelta(fingerId));
					}
					// On lift, the drag target gets OnFingerUp, and OnFingerUpAsButton too if a
					// raycast at the lift point hits it again; any hovered object gets
					// OnFingerOverPassed and is cleared.
					if (Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled)
					{
						activeTouches[fingerId] = false;
						if (draggedGOs[fingerId] != null)
						{
							argumentTouches[fingerId].touch.deltaPosition = Input.GetTouch(i).deltaPosition;
							argumentTouches[fingerId].touch.fingerId = Input.GetTouch(i).fingerId;
							argumentTouches[fingerId].touch.phase = Input.GetTouch(i).phase;
							argumentTouches[fingerId].touch.position = Input.GetTouch(i).position;
							if (draggedGOs[fingerId] != null)
							{
								draggedGOs[fingerId].SendMessage("OnFingerUp", argumentTouches[fingerId]);
								Ray ray = camera.ScreenPointToRay(Input.GetTouch(i).position);
								if (Physics.Raycast(ray, out hit, 30, layerMask))
								{
									if (hit.transform.gameObject == draggedGOs[fingerId])
									{
										draggedGOs[fingerId].SendMessage("OnFingerUpAsButton", argumentTouches[fingerId]);
									}
								}
							}
						}
						if (fingerOverGOs[fingerId] != null)
						{
							argumentTouches[fingerId].touch.deltaPosition = Input.GetTouch(i).deltaPosition;
							argumentTouches[fingerId].touch.fingerId = Input.GetTouch(i).fingerId;
							argumentTouches[fingerId].touch.phase = Input.GetTouch(i).phase;
							argumentTouches[fingerId].touch.position = Input.GetTouch(i).position;
							argumentTouches[fingerId].delta = fingerDeltaPositions[fingerId];
							fingerOverGOs[fingerId].SendMessage("OnFingerOverPassed", argumentTouches[fingerId]);
							fingerOverGOs[fingerId] = null;
						}
					}
				}
				i++;
			}
			i = 0;
			while (i < supportedTouches)
			{
				if (activeTouches[i])
				{
					argumentTouches[i].touch.deltaPosition = touches[i].deltaPosition;
					argumentTouches[i].touch.fingerId = touches[i].fingerId;
					argumentTouches[i].touch.phase = touches[i].phase;
					argumentTouches[i].touch.position = touches[i].position;
					argumentTouches[i].delta = fingerDeltaPositions[i];
					Ray ray = camera.ScreenPointToRay(touches[i].position);
					if (Physics.Raycast(ray, out hit, 30, layerMask))
					{
						var hitObj = hit.transform.gameObject;
						// A Began hit makes the hit object this finger's drag target; later hits
						// on other objects count as hovering.
						if (touches[i].phase == TouchPhase.Began)
						{
							argumentTouches[i].touch.worldPosition = hit.point;
							hitObj.SendMessage("OnFingerDown", argumentTouches[i]);
							draggedGOs[i] = hitObj;
						}
						else if (hitObj != draggedGOs[i])
						{
							hitObj.SendMessage("OnFingerOver", argumentTouches[i]);
							// OnFingerOver repeats every frame, while OnFingerOverPassed goes to
							// the previous hover object only when the hovered object changes.
							if (fingerOverGOs[i] != hitObj)
							{
								if (fingerOverGOs[i] != null)
								{
									fingerOverGOs[i].SendMessage("OnFingerOverPassed", argumentTouches[i]);
								}
								fingerOverGOs[i] = hitObj;
							}
						}
					}
					else
					{
						// A Began touch that hits nothing clears the old drag target, so it stops
						// getting OnFingerDrag.
						if (touches[i].phase == TouchPhase.Began)
						{
							draggedGOs[i] = null;
						}
						if (fingerOverGOs[i] != null)
						{
							fingerOverGOs[i].SendMessage("OnFingerOverPassed", argumentTouches[i]);
							fingerOverGOs[i] = null;
						}
					}
					// Sent every active frame, even when the ray no longer hits the drag target.
					if (draggedGOs[i] != null)
					{
						draggedGOs[i].SendMessage("OnFingerDrag", argumentTouches[i]);
					}
				}
				i++;
			}
		}
		// A mouse press with no touches takes control, starts the delta coroutine and sends
		// OnFingerDown to a button under the cursor, otherwise to the raycast hit. The mouse
		// always reports fingerId 10000.
		if (Input.GetButtonDown("Fire1") && Input.touchCount == 0)
		{
			mouseControl = true;
			mouseArgumentTouch.touch.deltaPosition.x = Input.GetAxis("Mouse X");
			mouseArgumentTouch.touch.deltaPosition.y = Input.GetAxis("Mouse Y");
			mouseArgumentTouch.touch.fingerId = 10000;
			mouseArgumentTouch.touch.phase = TouchPhase.Began;
			mouseArgumentTouch.touch.position = Input.mousePosition;
			StartCoroutine(calculateMouseDelta());
			if (readGuiButtons)
			{
				tappedButton = clickedOnButton();
			}
			if (tappedButton != null)
			{
				tappedButton.SendMessage("OnFingerDown");
			}
else
			{
				mouseRay = camera.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(mouseRay, out hit, 30, layerMask))
				{
					mouseArgumentTouch.touch.worldPosition = hit.point;
					mouseDragGO = hit.transform.gameObject;
					mouseDragGO.SendMessage("OnFingerDown", mouseArgumentTouch);
				}
			}
		}
		// Also true on the press frame, so the first OnFingerDrag arrives in the same frame as
		// OnFingerDown.
		if (Input.GetButton("Fire1") && mouseControl)
		{
			mouseArgumentTouch.touch.deltaPosition.x = Input.GetAxis("Mouse X");
			mouseArgumentTouch.touch.deltaPosition.y = Input.GetAxis("Mouse Y");
			mouseArgumentTouch.touch.fingerId = 10000;
			if (Input.GetButtonDown("Fire1"))
			{
				mouseArgumentTouch.touch.phase = TouchPhase.Began;
			}
else
			{
				mouseArgumentTouch.touch.phase = TouchPhase.Moved;
			}
			mouseArgumentTouch.touch.position = Input.mousePosition;
			if (tappedButton != null)
			{
				tappedButton.SendMessage("OnFingerDrag");
			}
else if (mouseDragGO != null)
			{
				mouseDragGO.SendMessage("OnFingerDrag", mouseArgumentTouch);
			}
			mouseRay = camera.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(mouseRay, out hit, 30, layerMask))
			{
				GameObject mouseHitGO = hit.transform.gameObject;
				// Objects other than the drag target get OnFingerOver each frame; moving onto a
				// new one sends OnFingerOverPassed to the old.
				if (mouseHitGO != mouseDragGO)
				{
					mouseHitGO.SendMessage("OnFingerOver", mouseArgumentTouch);
					if (mouseOverGO != mouseHitGO)
					{
						if (mouseOverGO != null)
						{
							mouseOverGO.SendMessage("OnFingerOverPassed", mouseArgumentTouch);
						}
						mouseOverGO = mouseHitGO;
					}
				}
			}
else if (mouseOverGO != null)
			{
				mouseOverGO.SendMessage("OnFingerOverPassed", mouseArgumentTouch);
				mouseOverGO = null;
			}
		}
		// Release mirrors the touch case; with no drag target this object gets TouchGestureEnd.
		// Afterwards all mouse state is cleared, so touches are handled again.
		if (Input.GetButtonUp("Fire1") && mouseControl)
		{
			mouseArgumentTouch.touch.deltaPosition.x = Input.GetAxis("Mouse X");
			mouseArgumentTouch.touch.deltaPosition.y = Input.GetAxis("Mouse Y");
			mouseArgumentTouch.touch.fingerId = 10000;
			mouseArgumentTouch.touch.phase = TouchPhase.Ended;
			mouseArgumentTouch.touch.position = Input.mousePosition;
			if (tappedButton != null)
			{
				tappedButton.SendMessage("OnFingerUp", mouseArgumentTouch);
				if (tappedButton.guiTexture.HitTest(Input.mousePosition))
				{
					tappedButton.SendMessage("OnFingerUpAsButton");
				}
			}
else
			{
				if (mouseDragGO != null)
				{
					mouseDragGO.SendMessage("OnFingerUp", mouseArgumentTouch);
					var mouseRay = camera.ScreenPointToRay(Input.mousePosition);
					if (Physics.Raycast(mouseRay, out hit, 30, layerMask) && hit.transform.gameObject == mouseDragGO)
					{
						mouseDragGO.SendMessage("OnFingerUpAsButton", mouseArgumentTouch);
					}
				}
else
				{
					gameObject.SendMessage("TouchGestureEnd", mouseArgumentTouch);
				}
				if (mouseOverGO != null)
				{
					mouseOverGO.SendMessage("OnFingerOverPassed", mouseArgumentTouch);
				}
			}
			mouseDragGO = null;
			mouseOverGO = null;
			tappedButton = null;
			mouseControl = false;
		}
	}

	/// <summary>
	/// Among tagged objects whose GUITexture contains the first touch, returns the one with the
	/// largest z, keeping the first found on ties; null when none match.
	/// </summary>
	public virtual GameObject tappedOnButton()
	{
		GameObject topButton = null;
		GameObject[] buttons = GameObject.FindGameObjectsWithTag(buttonTagName);
		foreach (GameObject button in buttons)
		{
			if (button.guiTexture.HitTest(Input.GetTouch(0).position))
			{
				if (topButton != null)
				{
					if (!(button.transform.position.z <= topButton.transform.position.z))
					{
						topButton = button;
					}
				}
else
				{
					topButton = button;
				}
			}
		}
		return topButton;
	}

	/// <summary>
	/// Same choice as tappedOnButton, tested at the mouse position.
	/// </summary>
	public virtual GameObject clickedOnButton()
	{
		GameObject topButton = null;
		GameObject[] buttons = GameObject.FindGameObjectsWithTag(buttonTagName);
		foreach (GameObject button in buttons)
		{
			if (button.guiTexture.HitTest(Input.mousePosition))
			{
				if (topButton != null)
				{
					if (!(button.transform.position.z <= topButton.transform.position.z))
					{
						topButton = button;
					}
				}
else
				{
					topButton = button;
				}
			}
		}
		return topButton;
	}
}
