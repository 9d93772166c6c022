/*
 * Labels the button with its level index; clicking loads that level unless it is not positive or
 * is already loaded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class DynamicToggleButton : MonoBehaviour
{
	public Text textComponent;
	
	public int levelIndex = -1;
	
	public virtual void Start()
	{	
		textComponent.text = string.Empty + levelIndex;
	}
	
	public virtual void OnClick()
	{	
		// The default -1 and index 0 are ignored.
		if(levelIndex <= 0)
			return;
		
		if(Application.loadedLevel != levelIndex)
			Application.LoadLevel(levelIndex);
	}
}
