/*
 * On finger down, casts the touch ray against this floor's collider up to 100 units. A hit starts
 * the caterpillar's tappedOnFloor coroutine with the hit point; a miss only logs.
 */
using UnityEngine;

[System.Serializable]
public class Floor : MonoBehaviour
{

	public virtual void OnFingerDown( ArgumentTouch argumentTouch )
	{
		Vector3 destination;
		Ray fingerRay;
		fingerRay = Camera.main.ScreenPointToRay(argumentTouch.touch.position);
		RaycastHit floorHit; 
		
		if(gameObject.collider.Raycast(fingerRay, out floorHit, 100))
		{
			destination = floorHit.point;
			
			// The coroutine is started on this Floor, so it belongs to this component rather than
			// the caterpillar and stops if this object is disabled or destroyed.
			StartCoroutine(((CaterpillarAI)GameObject.FindGameObjectWithTag("Caterpillar").GetComponent(typeof(CaterpillarAI))).tappedOnFloor(destination, true));
		}
		else
		{
			print("Unreachable!");
		}
	}
	
	
}
