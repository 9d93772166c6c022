/*
 * Forwards a click on a shelf entry to the bookShelf object by sending bookShelfItemClicked with
 * this entry's productIndex.
 */
using System;

using UnityEngine;

[Serializable]
public class BookShelfItem : MonoBehaviour
{
	// Sprites
	public GameObject mainPicture;
	public GameObject tick;
	public GameObject strap;
	// Item details
	public int productIndex;
	// BookShelf transform
	public GameObject bookShelf;
	public virtual void onClick()
	{
		bookShelf.SendMessage("bookShelfItemClicked", productIndex);
	}
}
