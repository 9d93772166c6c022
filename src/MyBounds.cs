/*
 * Plain min and max pair; SetMinMax stores both without ordering or checking them.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MyBounds {
	public Vector3 min;
	public Vector3 max;

	public virtual void SetMinMax (Vector3 minPoint, Vector3 maxPoint) {
		min = minPoint;
		max = maxPoint;
	}
}
