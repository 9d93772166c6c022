/*
 * Static geometry helpers for Unity vectors and meshes. The main path is Triangulate, an
 * ear-clipping pass that flattens a polygon onto x/y. It then leans on convexity, ear,
 * point-in-triangle and circular-index helpers, which share a remainingVerts mask marking vertices
 * not yet clipped. CreateLineMesh builds a ribbon around a closed point loop, and GetEdgeSequence
 * walks a mesh boundary through directed triangle edges.
 */
using UnityEngine;

public static class Geometry {
	/// <summary>
	/// Measures to the infinite line through the ray, so points behind the origin are measured to
	/// its backward extension. The cross product gives the distance because Ray keeps its direction
	/// normalized.
	/// </summary>
	public static float SqrDistanceToRay (
		Ray ray,
		Vector3 point
	) {
		return Vector3.Cross(ray.direction, point - ray.origin).sqrMagnitude;
	}

	public static float DistanceToRay (
		Ray ray,
		Vector3 point
	) {
		return Vector3.Cross(ray.direction, point - ray.origin).magnitude;
	}
	
	
	/// <summary>
	/// Converts every euler axis from 0..360
	/// to -180..180
	/// </summary>
	public static Vector3 EulerAnglesToHumanAngles (Vector3 euler) {
		// Each axis is shifted at most once: 270 becomes -90, while 180 and negative inputs stay
		// as they are.
		if (euler.x > 180)
			euler.x -= 360;
		if (euler.y > 180)
			euler.y -= 360;
		if (euler.z > 180)
			euler.z -= 360;
		
		return euler;
	}
	
	
	/// <summary>
	/// Converts eulerAngle from 0..360
	/// to -180..180
	/// </summary>
	public static float EulerAngleToHumanAngle (float eulerAngle) {
		if (eulerAngle > 180)
			eulerAngle -= 360;
		return eulerAngle;
	}

	public static Vector3 AngleToVector3Normalized (float angle, Vector3 whatAxis, Vector3 zeroAngleVector3) {
		return (Quaternion.AngleAxis(angle, whatAxis)*zeroAngleVector3).normalized;
	}
	
	public static Vector3 AngleToVector3 (float angle, Vector3 whatAxis, Vector3 zeroAngleVector3) {
		return Quaternion.AngleAxis(angle, whatAxis)*zeroAngleVector3;
	}

	public static Vector3 RandomPointOnMesh(Mesh mesh) {
		// Each triangle has the same chance regardless of area, and the point is in the mesh's
		// local space.
		int randomTriNum = Random.Range(0, mesh.triangles.Length/3);

		Vector3 a = mesh.vertices[mesh.triangles[randomTriNum*3]];
		Vector3 b = mesh.vertices[mesh.triangles[randomTriNum*3+1]];
		Vector3 c = mesh.vertices[mesh.triangles[randomTriNum*3+2]];

		// here, we make a perspective where we need to check if our randomly chosen point is inside a triangle. 
		// randomIn3D is a point that is assigned like so... Random point on a line in a first vertex -> then Random point on a line from second vertex, that point in space is our randomIn3D.
		Vector3 aToB = b-a;
		Vector3 aToC = c-a;

		// Factors held in 0.1..0.9 keep the point off a's two edges, inside the parallelogram
		// spanned by aToB and aToC.
		Vector3 randIn3D = 
			a + 
			aToC * Random.Range(0.1f, 0.9f) + 
			aToB * Random.Range(0.1f, 0.9f);

		// so we do calculations with vectors based on a projection

		// first, we calculate three vectors, that we will perspect
		Vector3 cToB = b-c;
		Vector3 cToRand = randIn3D-c;
		Vector3 cToA = a-c;


		Vector3 randSide = Vector3.Cross(cToB, cToRand).normalized;
		Vector3 aSide = Vector3.Cross(cToB, cToA).normalized;

		// Opposite sides of edge c-b give normalized crosses about 2 apart (sqrMagnitude near
		// 4), same side gives near 0; 0.5 separates the two cases.
		if ((randSide-aSide).sqrMagnitude >= 0.5f) {		// if they are not same => the point is OUTSIDE the triangle!!!!!!! SO we make it BE inside.
			// Example: factors 0.8 and 0.8 give a+0.8AB+0.8AC, which is outside. Mirroring through
			// a+0.5AB+0.5AC gives a+0.2AB+0.2AC, which is inside.
			Vector3 pointOnSide = c + cToB*0.5f;
			// Mirrors the point through the midpoint of edge c-b, which maps the outer half of
			// the parallelogram back onto the triangle.
			randIn3D = pointOnSide + (pointOnSide - randIn3D);
		} 
		
		return randIn3D;
	}

	/// <summary>
	/// Returns (n-2)*3 indices into refVerts, one (ear, next, prev) triple per triangle. It needs
	/// at least three vertices, wound so that convex corners give a negative cross z in
	/// IsVertConvex: clockwise with x to the right and z upward.
	/// </summary>
	public static int[] Triangulate (Vector3[] refVerts) {
		// Copies into x/y with z zeroed so the helpers can read the z of cross products as a turn
		// sign; y is dropped.
		Vector3[] verts = new Vector3[refVerts.Length];
		int i=0;
		for (i=0; i<refVerts.Length; i++) {
			verts[i].x = refVerts[i].x;
			verts[i].y = refVerts[i].z;
			verts[i].z = 0;
		}

		int triang = verts.Length-2;
		int vertAm = verts.Length;
		int[] result = new int[triang*3];

		bool[] convex = new bool[vertAm];
		bool[] isEar = new bool[vertAm];

		bool[] remainingVerts = new bool[verts.Length];
		for (i=0; i<vertAm; i++) {
			remainingVerts[i] = true;
		}

		for (i=0; i<vertAm; i++) {
			if (IsVertConvex(i, verts, remainingVerts)) {
				convex[i] = true;
				if (IsVertEar(i, verts, remainingVerts)) 
					isEar[i] = true;
			}
		}
		int lastEarIndex = -1;

		for (i=0; i<triang; i++) {
			int ear = GetNextEarIndex(isEar, lastEarIndex);
			// With no ear left, the triangles filled so far are returned and the rest of result
			// stays zero.
			if (ear == -1) {
				Debug.LogError("Returning weird triengles, please check the result closely!!!!!\n Amount of tris: "+triang+", Iteration: "+i);
				return result;
			}
			
			int next = FindNextRemainingVertIndex(ear, remainingVerts);
			int prev = FindPrevRemainingVertIndex(ear, remainingVerts);

			result[i*3] = ear;
			result[i*3+1] = next;
			result[i*3+2] = prev;

			// Only the neighbours' triangles change, so only next and prev are re-evaluated below.
			// Convex flags are only ever set, never cleared.
			isEar[ear] = false;
			remainingVerts[ear] = false;

			if (convex[next]) {
				
				if (IsVertEar(next, verts, remainingVerts)) {
					isEar[next] = true;
				} else {
					isEar[next] = false;
				}
			} else {
				if (IsVertConvex(next, verts, remainingVerts)) {
					convex[next] = true;
					if (IsVertEar(next, verts, remainingVerts))
						isEar[next] = true;
					else
						isEar[next] = false;
				}
			}

			if (convex[prev]) {
				if (IsVertEar(prev, verts, remainingVerts)) {
					isEar[prev] = true;
				} else
					isEar[prev] = false;
			} else {
				if (IsVertConvex(prev, verts, remainingVerts)) {
					convex[prev] = true;

					if (IsVertEar(prev, verts, remainingVerts))
						isEar[prev] = true;
					else
						isEar[prev] = false;
				}
			}
			lastEarIndex = ear;
		}

		return result;
	}

	/// <summary>
	/// The candidate triangle is the vertex with its remaining neighbours. Any other remaining
	/// vertex inside it or on its edges blocks the ear.
	/// </summary>
	public static bool IsVertEar (int vertIndex, Vector3[] verts, bool[] remainingVerts) {
		int a=vertIndex;
		int b=FindNextRemainingVertIndex(vertIndex, remainingVerts);
		int c=FindPrevRemainingVertIndex(vertIndex, remainingVerts);
		int vertAm = verts.Length;
		int i=0;
		for (i=0; i<vertAm; i++) {
			if (i == a || i == b || i == c)
				continue;
			if (!remainingVerts[i]) {
				continue;
			}
			if (IsPointInTriangle(verts[i], verts[a], verts[b], verts[c])) {
				return false;
			}
		}
		return true;
	}

	public static bool IsVertConvex (int vertIndex, Vector3[] verts, bool[] remainingVerts) {
		Vector3 me = verts[vertIndex];
		Vector3 next = verts[FindNextRemainingVertIndex(vertIndex, remainingVerts)];
		Vector3 prev = verts[FindPrevRemainingVertIndex(vertIndex, remainingVerts)];

		// A straight run gives 0 and counts as reflex.
		return (Vector3.Cross(next-me, prev-me).z < 0);
	}

	public static int GetNextEarIndex (bool[] earVerts, int lastEarIndex) {
		int current = lastEarIndex+1;
		int checkedCount = 0;

		// Scans at most earVerts.Length slots circularly. Example: length 5, last ear 3, ear at 2
		// checks 4, 0, 1 and returns 2.
		while (current != lastEarIndex && checkedCount < earVerts.Length) {
			if (current >= earVerts.Length)
				current = 0;

			if (earVerts[current]) {
				return current;
			}
			current ++;
			checkedCount ++;
		}
		return -1;
	}

	public static int FindNextRemainingVertIndex (int vertIndex, bool[] remainingVerts) {
		// Walks forward with wrap-around. Example: mask [true,false,false,true] gives 0 after 3.
		// It returns -1, with a logged error, when no other vertex remains.
		int current=vertIndex+1;
		while (current != vertIndex) {
			if (current >= remainingVerts.Length)
				current = 0;

			if (remainingVerts[current]) {
				return current;
			}
			current ++;
		}
		Debug.LogError("Something is wrong, this algorythm should not be here!!!!!");
		return -1;
	}
	
	public static int FindPrevRemainingVertIndex (int vertIndex, bool[] remainingVerts) {
		int current=vertIndex-1;
		while (current != vertIndex) {
			if (current < 0)
				current = remainingVerts.Length-1;

			if (remainingVerts[current]) {
				return current;
			}
			current --;
		}
		Debug.LogError("Something is wrong, this algorythm should not be here!!!!!");
		return -1;
	}

	/// <summary>
	/// Works in the x/y plane only. Each block checks that p is on the same side of one edge as the
	/// third corner. Zero products pass, so edge points count as inside, while a point equal to a
	/// corner does not.
	/// </summary>
	public static bool IsPointInTriangle (Vector3 p, Vector3 a, Vector3 b, Vector3 c) {
		if (p == a) return false;
		if (p == b) return false;
		if (p == c) return false;

		Vector3 aToc = c - a;
		Vector3 aTob = b - a;
		Vector3 aTop = p - a;

		if (Vector3.Cross(aToc, aTob).z*Vector3.Cross(aToc, aTop).z >= 0) {
			
			Vector3 cTob = b - c;
			Vector3 cToa = a - c;
			Vector3 cTop = p - c;
			if (Vector3.Cross(cTob, cToa).z*Vector3.Cross(cTob, cTop).z >= 0) {
				
				Vector3 bToa = a - b;
				Vector3 bToc = c - b;
				Vector3 bTop = p - b;

				if (Vector3.Cross(bToa, bToc).z*Vector3.Cross(bToa, bTop).z >= 0)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Treats verts as a closed loop. Each point gets a quad of half-width radius along the segment
	/// to the next point, plus two triangles joining it to the previous quad's far end.
	/// </summary>
	public static Mesh CreateLineMesh (Vector3[] verts, float radius) {
		int i=0;

		Vector3[] meshVerts = new Vector3[verts.Length*4];
		Vector2[] meshUV = new Vector2[meshVerts.Length];
		// Holds 12 indices per point: each point writes four triangles, its quad and two joints.
		int[] meshTris = new int[verts.Length*4*3];

		Mesh result = null;
		
		for (i=0; i<verts.Length; i++) {

			Vector3 distA = verts[i]-verts[(i-1+verts.Length)%verts.Length];
			Vector3 distB = verts[(i+1)%verts.Length]-verts[i];

			Vector3 normal = Vector3.Cross(distA, distB);

			// (-z, 0, x) turns the direction a quarter turn around y, giving the sideways offset.
			Vector3 exwiseA = new Vector3(-distA.z, 0, distA.x).normalized;
			Vector3 exwiseB = new Vector3(-distB.z, 0, distB.x).normalized;

			meshVerts[i*4] = verts[i]-exwiseB*radius;
			meshVerts[i*4+1] = verts[i]+exwiseB*radius;
			meshVerts[i*4+2] = verts[(i+1)%verts.Length]+exwiseB*radius;
			meshVerts[i*4+3] = verts[(i+1)%verts.Length]-exwiseB*radius;


			meshTris[i*12+0] = i*4+0;
			meshTris[i*12+1] = i*4+1;
			meshTris[i*12+2] = i*4+2;
			
			meshTris[i*12+3] = i*4+0;
			meshTris[i*12+4] = i*4+2;
			meshTris[i*12+5] = i*4+3;

			// i*4-2 and i*4-1 are the previous quad's far corners; for i 0 the modulo wraps to the
			// last quad.
			meshTris[i*12+6] = i*4+0;
			meshTris[i*12+7] = (i*4-2+meshVerts.Length) % meshVerts.Length;
			meshTris[i*12+8] = i*4+1;


			meshTris[i*12+9] = i*4+0;
			meshTris[i*12+10] = (i*4-1+meshVerts.Length) % meshVerts.Length;
			meshTris[i*12+11] = i*4+1;
			

			float distFloat = distB.magnitude;
			// Example: a 10-unit segment with radius 0.5 gives 5 periods, so u runs 0..5 across
			// the quad.
			int periods = (int)Mathf.Round(distFloat/(radius*4));

			meshUV[i*4+0] = new Vector2(0,0);
			meshUV[i*4+1] = new Vector2(0,1);
			meshUV[i*4+2] = new Vector2(periods,1);
			meshUV[i*4+3] = new Vector2(periods,0);
		}

		
		result = new Mesh();
		result.vertices = meshVerts;
		result.uv = meshUV;
		result.triangles = meshTris;
		return result;
	}

	/// <summary>
	/// Expects every vertex on one boundary loop starting at vertex 0. If a step finds no edge, -1
	/// is carried on and the final lookup throws.
	/// </summary>
	public static Vector3[] GetEdgeSequence (Mesh mesh) {
		int[] edgeIndexes = new int[mesh.vertices.Length];
		edgeIndexes[0] = 0;
		int i=0;

		for (i=1; i<edgeIndexes.Length; i++) {
			edgeIndexes[i] = findNextEdgeIndex(edgeIndexes[i-1], mesh);
		}

		Vector3[] result = new Vector3[edgeIndexes.Length];

		for (i=0; i<edgeIndexes.Length; i++) {
			result[i] = mesh.vertices[edgeIndexes[i]];
		}
		return result;
	}

	/// <summary>
	/// A directed edge whose reverse is absent belongs to only one triangle, so it lies on the
	/// boundary.
	/// </summary>
	static int findNextEdgeIndex (int currentIndex, Mesh mesh) {
		int i=0;
		for (i=0; i<mesh.vertices.Length; i++) {
			if (i != currentIndex) {
				if (isPartOfMeshTriangle(currentIndex, i, mesh.triangles)) {
					if (!isPartOfMeshTriangle(i, currentIndex, mesh.triangles)) {
						return i;
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Edges are read in each triangle's winding order, so (a, b) matches only a-&gt;b.
	/// </summary>
	static bool isPartOfMeshTriangle (int indexA, int indexB, int[] triangles) {
		int i=0;
		for (i=0; i<triangles.Length/3; i++) {
			if (triangles[i*3] == indexA && triangles[i*3+1] == indexB) return true;
			if (triangles[i*3+1] == indexA && triangles[i*3+2] == indexB) return true;
			if (triangles[i*3+2] == indexA && triangles[i*3] == indexB) return true;
		}
		return false;
	}
}
