/*
 * In Awake, marks its GameObject to survive scene loads.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DontDestroyOnLoad : MonoBehaviour
{
	public virtual void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
