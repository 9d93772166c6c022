/*
 * Swaps this object's mesh to the variant at an index wrapped by modulo. The texture is swapped
 * too, but only when there are as many textures as meshes.
 */
using UnityEngine;


public class MeshSwitch : MonoBehaviour {

	public Mesh[] meshes;
	public Texture2D[] textures;
	public MeshFilter meshFilter;

	public void switchMesh(int meshIndex) {
		if( meshFilter == null ) meshFilter = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
		meshFilter.mesh = meshes[meshIndex % meshes.Length];
		if(textures != null && textures.Length == meshes.Length){
			Renderer r = meshFilter.gameObject.renderer;
			if(r != null) r.material.mainTexture = textures[meshIndex % textures.Length];
		}
	}

}
