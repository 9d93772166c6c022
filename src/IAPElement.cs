/*
 * Holds one purchasable item: its name, store text, purchase flag, the inclusive range of level
 * indices it covers, and its lock icon and sprite.
 */
using UnityEngine;

[System.Serializable]
public class IAPElement
{
	public string iapName;
	[HideInInspector]
	public string price;
	[HideInInspector]
	public string title;
	[HideInInspector]
	public string description;
	
	[HideInInspector]
	public bool purchased;
	
	public int levelStartIndex;
	public int levelEndIndex;
	
	public GameObject lockIcon;
	public Sprite icon;
	
	/// <summary>
	/// Copies every field. The copy shares the same lockIcon and icon objects.
	/// </summary>
	public IAPElement(IAPElement iapElementToCopy)
	{
		iapName = iapElementToCopy.iapName;
		price = iapElementToCopy.price;
		title = iapElementToCopy.title;
		description = iapElementToCopy.description;
		
		purchased = iapElementToCopy.purchased;
		
		levelStartIndex = iapElementToCopy.levelStartIndex;
		levelEndIndex = iapElementToCopy.levelEndIndex;
		
		lockIcon = iapElementToCopy.lockIcon;
		icon = iapElementToCopy.icon;
	}
}
