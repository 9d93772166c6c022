/*
 * Hides this renderer once its parent, if that parent has a rigidbody, drifts more than about 0.03
 * units from its first seen position.
 */
using System;
using UnityEngine;

[Serializable]
public class DominoShadow : MonoBehaviour
{
	private bool refPosSet;
	private Vector3 refPos;

	public virtual void  Start()
	{
	}
	
	public virtual void Update()
	{
		if (transform.parent == null || !renderer.enabled)
			return;
		
		if (transform.parent.gameObject.rigidbody != null) {
			if (!refPosSet) {
				refPosSet = true;
				refPos = transform.parent.position;
			}
			
			if ((refPos - transform.parent.position).sqrMagnitude > 0.001F)
				renderer.enabled = false;
		}
	}
}
