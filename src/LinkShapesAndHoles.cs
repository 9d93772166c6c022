/*
 * Holds shape and colour indices that default to -1.
 */
using System;
using UnityEngine;

[Serializable]
public class LinkShapesAndHoles : MonoBehaviour
{
	public int shapeIndex = -1;
	public int colorIndex = -1;
	
	public virtual void  Start()
	{
	}
}
