using UnityEngine;

[System.Serializable]
public class Floor : MonoBehaviour
{

	public virtual void OnFingerDown( ArgumentTouch argumentTouch )
	{
		Vector3 destination;
		Ray fingerPosInWorld;
		fingerPosInWorld = Camera.main.ScreenPointToRay(argumentTouch.touch.position);
		RaycastHit reachableObject; 
		
		// Only hits on this floor collider within 100 units count, so other objects in front do
		// not block the tap.
		if(this.gameObject.collider.Raycast(fingerPosInWorld, out reachableObject, 100))
		{
			destination = reachableObject.point;
			
			StartCoroutine(((CaterpillarAI)GameObject.FindGameObjectWithTag("Caterpillar").GetComponent(typeof(CaterpillarAI))).tappedOnFloor(destination, true));
		}
		else
		{
			print("Unreachable!");
		}
	}
	
	
}
