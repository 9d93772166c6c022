/*
 * Holds one segment's endpoints, source indices, crossing flag and an x/z bounding box whose y
 * stays 0.
 */
using UnityEngine;

[System.Serializable]
public class LineSegment {
	public MyBounds bounds;
	public Vector3 a;
	public Vector3 b;
	public int indexA;
	public int indexB;
	public bool crossing;

	public virtual void RecalculateBounds () {
		bounds = new MyBounds();

		Vector3 min = new Vector3();
		// Picking per axis gives the same box when the endpoints are swapped.
		min.x = a.x >= b.x ? b.x : a.x;
		min.z = a.z >= b.z ? b.z : a.z;
		Vector3 max = new Vector3();
		max.x = a.x <= b.x ? b.x : a.x;
		max.z = a.z <= b.z ? b.z : a.z;

		bounds.SetMinMax(min, max);
	}

	public virtual float SqrLength () {
		return (b-a).sqrMagnitude;
	}
}
