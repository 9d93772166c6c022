/*
 * Stores the pattern value a hole accepts; it stays -1 until set.
 */
using UnityEngine;

[System.Serializable]
public class PatternIndex : MonoBehaviour
{
	public PatternIndex()//<-- constructor
	{
		patternIndex = -1;
	}
	
	public int patternIndex;

	public virtual void Start (){
	
	}
}
