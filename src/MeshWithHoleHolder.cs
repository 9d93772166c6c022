using UnityEngine;

[System.Serializable]
public class MeshWithHoleHolder : MonoBehaviour //render objects that hold holes cut out of objects below
{
	public MeshWithHoleHolder()//<-- constructor
	{
		
	}
	
	public Mesh meshWithHole;
	
	/// <summary>
	/// Swaps in the mesh with the hole cut out.
	/// </summary>
	public virtual void createHole (){
		(gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = meshWithHole;
	}
}
