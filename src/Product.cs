/*
 * Holds one bookshelf product's images, panel type, store and launch details, and staging and
 * production IDs and API keys; the constructor starts strapImageName empty, meaning no strap.
 */
using UnityEngine;
using System;

[System.Serializable] 
public class Product {

	public string name;
	public Texture2D iconImage;
	public Texture2D coverImage;
	public string panelType;
	public string url;        
	public int appleID;
	public string urlScheme;
    public int swrveStagingDefaultGameID;
    public string swrveStagingDefaultAPIKey;
    public int swrveProductionGameID;
    public string swrveProductionAPIKey;
	public string strapImageName; 
	public bool isInstalledOnDevice;
	
	public Product()
	{
		/* Default item has no strap */
		strapImageName = string.Empty;
	}
}
