/*
 * ShapeAndHole pairs a dropped shape with the snap point it landed on, as a SendMessage payload.
 * On finger down, DragObject unparents itself, hides its static shadow and turns off its collider
 * and obstacle. It also tags itself as dragged and tells the caterpillar to look at it. Drag
 * follows the touch, or eases toward the nearest snap point within a screen-space radius. On
 * release, a fitting point goes to the GameController; otherwise snapBack arcs the object home.
 * snapID lets a newer snapBack cancel an older one.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ShapeAndHole
{
	public GameObject shape;
	public GameObject hole;
	public ShapeAndHole(GameObject s, GameObject h){shape = s; hole = h;}
}


[System.Serializable]

public class DragObject : MonoBehaviour
{
	public float dragDistFromCamera = 10;

	public GameObject dynamicShadow;
	public GameObject staticShadow;

	public float screenSnapScale = 0.13f;
	public List<GameObject> availableSnapPoints;
	public List<GameObject> fittingSnapPoints;

	public Vector3 draggingEulerAngles;
	public bool alignRotation = true;

	public Vector3 dragOffset = Vector3.zero;
	public bool interactable = true;

	public float floorOffset = 0;

	public Vector3 snapOffset = Vector3.zero;
	public float extraSnapAbove = 0.0f;

	private Vector3 velocity = Vector3.zero;
	private float screenSnapDistance; 
	private Quaternion targetRotation ;
	private float xVelocity;
	private float yVelocity;
	private float zVelocity;
	private float wVelocity;

	private GameObject snappingGO;
	private Transform initParent;
	private Vector3 initPos;
	private Quaternion initRotation;

	private NavMeshObstacle navMeshObstacle;

	private int snapID;

	public virtual void Start()
	{
		// Radius in pixels, as a fraction of screen height: 1080 * 0.13 = 140.4.
		screenSnapDistance = Screen.height * screenSnapScale;

		initPos = transform.localPosition;
		initRotation = transform.localRotation;
		initParent = transform.parent;

		navMeshObstacle = (NavMeshObstacle)gameObject.GetComponentInChildren(typeof(NavMeshObstacle)); //colider should also be in child cos of the tap script
	}

	public virtual void  OnFingerDown(ArgumentTouch argumentTouch)
	{
		if(!interactable)
			return;

		// Detached so its world position no longer follows the original parent; snapBack
		// reattaches it.
		transform.SetParent(null);
		targetRotation = Quaternion.Euler(draggingEulerAngles);

		if(staticShadow != null)
			staticShadow.SetActive(false);

		// Only the end of an uninterrupted snapBack turns the collider back on.
		collider.enabled = false;
		if(navMeshObstacle != null)
			navMeshObstacle.enabled = false;
		gameObject.tag = "DraggedObject";

		GameObject caterpillar = GameObject.FindGameObjectWithTag("Caterpillar");
		caterpillar.SendMessage("lookAtObjectOfInterest", transform);
	}
	
	public virtual void  OnFingerDrag(ArgumentTouch argumentTouch)
	{
		if(!interactable)
			return;
		
		// The touch is projected to a point dragDistFromCamera units in front of the camera.
		Vector3 newPos = Camera.main.ScreenToWorldPoint(new Vector3(argumentTouch.touch.position.x, argumentTouch.touch.position.y, dragDistFromCamera));
		
		Vector3 desiredFinalPos = new Vector3();
		float desiredSmoothTime = 0.1f;
		
		snappingGO = getClosestSnappingPoint(argumentTouch.touch.position);
		if(snappingGO != null)
		{
			desiredSmoothTime = 0.1f;
			
			desiredFinalPos = snappingGO.transform.position + snapOffset;
			if(alignRotation)
				targetRotation = snappingGO.transform.rotation;
			
			if(navMeshObstacle != null)
				navMeshObstacle.enabled = true;
		}
		else
		{
			// SmoothDamp treats a zero smooth time as a tiny minimum, so the object almost jumps
			// to the touch.
			desiredSmoothTime = 0; //follow mouse very close when not snapped						
			
			desiredFinalPos = newPos - dragOffset;

			if(navMeshObstacle != null)
				navMeshObstacle.enabled = false;
		}
		
		transform.position = Vector3.SmoothDamp(transform.position, desiredFinalPos, ref velocity, desiredSmoothTime);

		// Keeps the object from going below floorOffset.
		if( transform.position.y < floorOffset)
		{
			Vector3 position = transform.position;
			position.y = floorOffset;
			transform.position = position;
		}

		if(alignRotation)
		{
			Quaternion rotation = transform.rotation;
			// Each quaternion component is eased separately over 0.1 s, with its own velocity
			// field.
			rotation.x = Mathf.SmoothDamp(transform.rotation.x, targetRotation.x, ref xVelocity, 0.1f); 
			transform.rotation = rotation;
			rotation = transform.rotation;
			rotation.y = Mathf.SmoothDamp(transform.rotation.y, targetRotation.y, ref yVelocity, 0.1f); 
			transform.rotation = rotation;
			rotation = transform.rotation;
			rotation.z = Mathf.SmoothDamp(transform.rotation.z, targetRotation.z, ref zVelocity, 0.1f); 
			transform.rotation = rotation;
			rotation = transform.rotation;
			rotation.w = Mathf.SmoothDamp(transform.rotation.w, targetRotation.w, ref wVelocity, 0.1f); 
			transform.rotation = rotation;
		}
	}
	
	public virtual void  OnFingerUp(ArgumentTouch argumentTouch)
	{
		if(!interactable)
			return;
		
		gameObject.tag = "Untagged";

		if(snappingGO != null)
		{
			// Only fitting points are accepted; a point that is available but not fitting sends
			// the object back.
			if(fittingSnapPoints.Contains(snappingGO))
			{			
				GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
				gameController.SendMessage("shapePutToHole", new ShapeAndHole(gameObject, snappingGO));
				if(alignRotation)
					transform.rotation = snappingGO.transform.rotation;
			}
			else // SS cannot be put into ellipse hole
			{
				StartCoroutine(snapBack());
			}
		}
		else //not put into hole
		{
			StartCoroutine(snapBack());
		}
	}

	public virtual void inputDisabled()
	{
		StartCoroutine(snapBack());
	}
	
	public virtual void OnApplicationPause ( bool pauseStatus  )
	{
		if(pauseStatus && gameObject.tag == "DraggedObject")
			StartCoroutine(snapBack());
		//false: unpause
	}

	public virtual GameObject getClosestSnappingPoint(Vector2 touchPos)
	{
		// Starts at the squared radius, about 19712 for 140.4 px, so farther points never match.
		float currentClosestDist = screenSnapDistance * screenSnapDistance;
		GameObject closestPoint = null;

		Vector2 snapPointScreenPos;
		float newDist;

		foreach(GameObject snapPoint in availableSnapPoints)
		{
			if( snapPoint.transform.position.y < floorOffset)
				continue;
			
			snapPointScreenPos = Camera.main.WorldToScreenPoint(snapPoint.transform.position + dragOffset);
			
			newDist = (touchPos - snapPointScreenPos).sqrMagnitude;
			// The second rule takes points the touch is just above: within the radius horizontally
			// and less than extraSnapAbove*radius higher. With the default 0 it never matches,
			// since the gap would have to be both positive and below 0.
			if(newDist < currentClosestDist || (Mathf.Abs(snapPointScreenPos.x - touchPos.x) < screenSnapDistance && touchPos.y - snapPointScreenPos.y < extraSnapAbove * screenSnapDistance && touchPos.y - snapPointScreenPos.y > 0))
			{
				// Capped at the snap radius, so a point taken by the above rule lets no farther one in.
				currentClosestDist = Mathf.Min(newDist, screenSnapDistance * screenSnapDistance);
				closestPoint = snapPoint;
			}
		}
		
		return closestPoint; 
	} 

	public virtual IEnumerator snapBack()
	{
		snapID++;
		int internalID = snapID;

		Vector3 targetPos = initParent != null ? initParent.TransformPoint(initPos) : initPos;

		Vector3 dragPos = transform.position;
		Vector3 dir3D = dragPos - targetPos;
		// Reduces the offset to 2D, as horizontal distance and height.
		Vector2 dir2D = new Vector2(Mathf.Sqrt(dir3D.x*dir3D.x + dir3D.z*dir3D.z), dir3D.y);

		Vector2 normal2D = new Vector2(-dir2D.y, dir2D.x);

		// Crosses the x-axis with the perpendicular bisector of origin→dir2D to find the arc
		// pivot. For dir2D=(2,2) it hits (2,0), a fraction of 1, so the pivot sits under the drag
		// point, lowered by one unit.
		Vector2 xPoint2D = IntersectTest.GetCrossingPoint(Vector2.zero, Vector2.right, dir2D*0.5f, normal2D);
		float xPoint2DNormalizedX = xPoint2D.x / dir2D.x;

		//newPos -> normal2d * 0.5 = intersect with x-axis => where the furthest from the line

		Vector3 xPoint3D = new Vector3(dir3D.x * xPoint2DNormalizedX, -1, dir3D.z * xPoint2DNormalizedX);
		
		float time = Time.deltaTime;
		// Duration grows with distance: 10 units take 0.66 s.
		float duration = dir3D.magnitude * 0.066f;

		Vector3 startVector = dragPos - (targetPos + xPoint3D);
		Vector3 targetVector = targetPos - (targetPos + xPoint3D);

		Quaternion startRotation = transform.rotation;

		float angle = Vector3.Angle(startVector, targetVector);
		
		transform.SetParent(initParent);
		gameObject.tag = "Untagged";

		// Stops early when a newer snapBack bumps snapID.
		while( time < duration && snapID == internalID)
		{
			float t = Tween.QuadInOut(time, 0, 1, duration);

			// Recomputed each frame so the arc follows a moving parent.
			if(initParent != null)
			{
				targetPos = initParent.TransformPoint(initPos);
				dir3D = dragPos - targetPos;
				dir2D = new Vector2(Mathf.Sqrt(dir3D.x*dir3D.x + dir3D.z*dir3D.z), dir3D.y);

				normal2D = new Vector2(-dir2D.y, dir2D.x);
				
				xPoint2D = IntersectTest.GetCrossingPoint(Vector2.zero, Vector2.right, dir2D*0.5f, normal2D);
				xPoint2DNormalizedX = xPoint2D.x / dir2D.x;

				xPoint3D = new Vector3(dir3D.x * xPoint2DNormalizedX, -1, dir3D.z * xPoint2DNormalizedX);


				startVector = dragPos - (targetPos + xPoint3D);
				targetVector = targetPos - (targetPos + xPoint3D);
			}

			transform.position = (targetPos + xPoint3D + Vector3.Slerp(startVector, targetVector, t));
			transform.rotation = Quaternion.Lerp(startRotation, (initParent != null ? initParent.rotation : Quaternion.identity) * initRotation, t);

			time = time + Time.deltaTime;
			yield return null;
		}

		// Only an uninterrupted run restores the obstacle, collider, shadow and exact local pose.
		if(snapID == internalID) //in case it does NOT get interrupted
		{
			if(navMeshObstacle != null)
				navMeshObstacle.enabled = true;
			
			if(initParent != null)
			{
				transform.SetParent(initParent);
				transform.localPosition = initPos;
			}
			else
			{
				transform.position = initPos;
			}
			
			collider.enabled = true;
			
			if(staticShadow != null)
				staticShadow.SetActive(true);
			
			transform.localRotation = initRotation;
		}
		
		// Sent even after an interruption, so the caterpillar drops its focus either way.
		GameObject caterpillar = GameObject.FindGameObjectWithTag("Caterpillar");
		caterpillar.SendMessage("makeObjOfInterestNull");
	}

	
	public virtual Vector3 getCrossingPointOfRayAndFloor(Ray ray)
	{
		// Intersects the ray with the y=0 plane. Origin y 5 with direction y -1 gives t=5.
		float tFloor = -ray.origin.y / ray.direction.y;
		Vector3 floorPoint = new Vector3(ray.origin.x + tFloor * ray.direction.x ,  ray.origin.y + tFloor * ray.direction.y , ray.origin.z + tFloor * ray.direction.z);

		return floorPoint;
	}
}
