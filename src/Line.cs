using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Line {

	public Vector3[] vertices;
	public MyBounds bounds;
	public LineSegment[] segments;
	public int[] crossingLinesIndexes;
	
	/// <summary>
	/// Shoelace sum over x and y; a zero-area loop returns false.
	/// </summary>
	public virtual bool IsClockwiseFromBackView () {
		float sum = 0;
		Vector3 prev = new Vector3();
		Vector3 current = new Vector3();
		for (int i=0; i<vertices.Length; i++) {
			prev = vertices[i];
			current = vertices[(i+1)%vertices.Length];
			sum += (current.x-prev.x) * (current.y+prev.y);
		}
		return sum > 0;  // if 0 (perfect) => returs false;
	}
	
	public virtual void FlipVerticesOrder () {
		Vector3 temp = new Vector3();
		int halfLength = vertices.Length/2;
		for (int i=0; i<halfLength; i++) {
			temp = vertices[i];
			vertices[i] = vertices[vertices.Length-1-i];
			vertices[vertices.Length-1-i] = temp;
		}
	}
	
	/// <summary>
	/// Rounds each axis to the given number of decimals, e.g. 2 turns 1.236 into 1.24.
	/// </summary>
	public virtual void RoundVertices (int decimals) {
		float scale = Mathf.Pow(10, decimals);
		float inverseScale = 1f / scale;
		for (int i=0; i<vertices.Length; i++) {
			vertices[i] *= scale;
			
			vertices[i].x = Mathf.Round(vertices[i].x);
			vertices[i].y = Mathf.Round(vertices[i].y);
			vertices[i].z = Mathf.Round(vertices[i].z);
			
			vertices[i] *= inverseScale;
		}
	}
	
	public virtual void Segmentize () {
		segments = new LineSegment[vertices.Length];
	
		for (int i=0; i<segments.Length; i++) {
			segments[i] = new LineSegment();
			segments[i].indexA = i;
			// Both branches reduce to (i+1) wrapped, so the last point links back to point 0.
			segments[i].indexB = i>=vertices.Length-2 ? (i+1)%vertices.Length : i+1;	// if it is last => wrap around (it doesn't have neightbouring point in array),
																						// They are assigned in a chain way!	(I.E. point 0 => 1, 1 => 2, 2 => 3, 3 => 0. So it's a chain of segmens, aka line)
			segments[i].a = vertices[segments[i].indexA];
			segments[i].b = vertices[segments[i].indexB];
			segments[i].RecalculateBounds();
		}

	}

	/// <summary>
	/// Each segment is tested against every other, including its neighbours sharing an end; the
	/// crossing flag keeps only the last test done for it.
	/// </summary>
	public virtual void FindCrossingLinesIndexes () {
		List<int> crossingLinesIndex = new List<int>();

		for (int i=0; i<segments.Length; i++) {
			for (int j=0; j<segments.Length; j++) {
				if (i != j) {
					segments[i].crossing = IntersectTest.DoSegmentsIntersect(segments[i], segments[j]);

					if (segments[i].crossing) {
						crossingLinesIndex.Add(i);

						j = segments.Length;	// jump away of the iteration, because we found a cross
					}
				}
			}
		}

		crossingLinesIndexes = crossingLinesIndex.ToArray();
	}
	
	/// <summary>
	/// Only x and z count; the result is flat at y 0. With no vertices min stays infinite and max
	/// minus infinite.
	/// </summary>
	public virtual void RecalculateBounds () {
		
		float minX = Mathf.Infinity;		// WHY? = We want to pick the min number and replace that if it is lower
		float maxX = -Mathf.Infinity;		// WHY? = We want to pick the max number and replace that if it is higher
		float minZ = Mathf.Infinity;		// WHY? = We want to pick the min number and replace that if it is lower
		float maxZ = -Mathf.Infinity;		// WHY? = We want to pick the max number and replace that if it is higher
		
		foreach (Vector3 vertex in vertices) {
			if (vertex.x < minX)
				minX = vertex.x;
			if (vertex.x > maxX)
				maxX = vertex.x;
			if (vertex.z < minZ)
				minZ = vertex.z;
			if (vertex.z > maxZ)
				maxZ = vertex.z;
		}

		bounds = new MyBounds ();
		bounds.SetMinMax( new Vector3(minX, 0, minZ), new Vector3(maxX, 0, maxZ) );
	}
	
}
