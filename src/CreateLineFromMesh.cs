/*
 * At Start, rebuilds the attached mesh as a 0.075-wide strip along its edge sequence. Two methods
 * then swap between the normal and highlight materials.
 */
using UnityEngine;
using System;
 
[System.Serializable]
public class CreateLineFromMesh : MonoBehaviour
{
	public Material normalMaterial;
	public Material hlMaterial;

	public virtual void Start()
	{
		Mesh sourceMesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
		Vector3[] vertices = Geometry.GetEdgeSequence(sourceMesh);
		
		Mesh generatedMesh = Geometry.CreateLineMesh(vertices, 0.075f);
		
		// Clearing first avoids old triangle indices pointing past a smaller new vertex array
		// while the arrays are reassigned.
		sourceMesh.Clear();
		sourceMesh.vertices = generatedMesh.vertices;
		sourceMesh.uv = generatedMesh.uv;
		sourceMesh.triangles = generatedMesh.triangles;
		
		renderer.material = normalMaterial;
	}

	public virtual void setHighlightMaterial()
	{
		renderer.material = hlMaterial;
	}

	public virtual void resetToNormalMaterial()
	{
		renderer.material = normalMaterial;
	}
}
