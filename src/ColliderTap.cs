/*
 * Forwards finger-down and tap-release messages to UnityEvents wired in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ColliderTap : MonoBehaviour
{
	public UnityEvent onFingerDown ;
	public UnityEvent onTap ;
	
	public virtual void OnFingerUpAsButton()
	{
		onTap.Invoke();
	}
	
	
	public virtual void OnFingerDown()
	{
		onFingerDown.Invoke();
	}

}
