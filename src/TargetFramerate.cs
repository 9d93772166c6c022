/*
 * Applies the inspector frame-rate value to Application.targetFrameRate on Start.
 */
using UnityEngine;

[System.Serializable]
public class TargetFramerate : MonoBehaviour 
{
	public int targetFrameRate = 60;
	
	public void Start () 
	{
		Application.targetFrameRate = targetFrameRate;
	}
}
