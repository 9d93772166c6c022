/*
 * Downloads the bookshelf catalogue and its images into a disk cache and tells the shelf when
 * anything new arrived. Start picks a screen scale from the screen height, waits five seconds and
 * then runs fetchAssets; the app coming back from pause reruns it unless a fetch is already
 * running. fetchAssets caches the item list to a side file and parses it (or a bundled fallback),
 * caches the product list, then fetches each item's cover image, and only afterwards copies the
 * side file over items.xml. A fetch that downloaded anything sets bookShelfUpdated, which the
 * shelf polls with isBookShelfUpdated and clears with bookShelfUpdateReceived.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using System;

[System.Serializable] 
public class BookShelfAssetsLoader : MonoBehaviour
{
	
	/// <summary>
	/// Selects the Amazon or Google Play folder in the item-list URL; any value other than Amazon
	/// gives GooglePlay.
	/// </summary>
	public AndroidPlatforms androidPlatform;
	public string bundleIdentifier;
	/// <summary>
	/// Base URL for every download: the item list sits under bundleIdentifier and platform, while
	/// products.xml and the per-product images sit directly below it.
	/// </summary>
	public string allProductsUrl = "https://cdn.example/global.production/utopia/products";
	private XMLParser parser = new XMLParser();
	/// <summary>
	/// 1, 2 or 3, set in Start from the screen height and used only to pick an image-name suffix.
	/// </summary>
	private int screenScale = 1;
	/// <summary>
	/// Stays true once a fetch found changes, until the shelf calls bookShelfUpdateReceived.
	/// </summary>
	private bool bookShelfUpdated = false;
	
	private string itemsXmlUrl;
	/// <summary>
	/// Keeps OnApplicationPause from starting a second concurrent fetch.
	/// </summary>
	private bool fetching = false;
	/// <summary>
	/// False until Start has waited and launched the first fetch, so resuming earlier than that
	/// starts nothing.
	/// </summary>
	private bool fetchingAvailable = false;
	
	public virtual void Awake()
	{	
		/* Ensure there is only one gameobject handling the loading so we have 1 queue */
		string gameobjectName = gameObject.name;
		// Renaming first keeps GameObject.Find from finding this object, so a match means another
		// loader already exists.
		gameObject.name = gameObject.name + "(temp)";
		
		if (GameObject.Find(gameobjectName) != null)
			Destroy (gameObject);
		
		gameObject.name = gameobjectName;
		DontDestroyOnLoad (gameObject);
	}
	
	public virtual IEnumerator Start()
	{
		// Example: a 768-pixel-high screen is over 400 but not over 1000, giving scale 2 and the
		// @2x images.
		screenScale = 1;
		if (Screen.height > 400)
			screenScale = 2;
		if (Screen.height > 1000)
			screenScale = 3;
		yield return new WaitForSeconds(5);
		/* Fetch Assets Awake */
		StartCoroutine (fetchAssets());
		fetchingAvailable = true;
	}
	
	public virtual IEnumerator fetchAssets()
	{
		// SE product versions skip all downloads, and fetching stays false.
		if (VersionController.Instance.version == ProductVersion.iOS_SE || VersionController.Instance.version == ProductVersion.Google_SE)
			yield break;

		fetching = true;

		

		bool bookShelfItemUpdated = false;
		
		/* Ensure we have a valid internet connection */
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			// The flag must be cleared on every early exit, or OnApplicationPause would never
			// start another fetch.
			fetching = false;
			yield break;
		}
		
		string fileName = null;
		string platform = null;
		HTTP.Request request = null;
		HTTP.DiskCacheOperation cacheOperation = null;
		XMLNode itemsNode = null;
		float time = 0;
		bool itemsXmlUpdated = false;
		
		if (androidPlatform == AndroidPlatforms.Amazon)
			platform = "Android." + "Amazon";
		else
			platform = "Android." + "GooglePlay";
		// Example: with Amazon selected this is
		// allProductsUrl/bundleIdentifier/Android.Amazon/items.xml.
		itemsXmlUrl = allProductsUrl + "/" + bundleIdentifier + "/" + platform + "/items.xml";

		
		print ("Fetching XML Files...");
		
		/* XML's */

		/* Fetch Item List */
		fileName = "items_PARALEL.xml";
		request = new HTTP.Request("get", itemsXmlUrl);
		// The list is cached as items_PARALEL.xml rather than items.xml, so the live copy is
		// replaced only after the image fetches below.
		cacheOperation = HTTP.DiskCache.Instance.Fetch(request, "XMLs", fileName);
		
		bool noResponse = false; 
		time = Time.time;
		// Waits at most five seconds of game time; the request is not cancelled here, and the
		// checks below read whatever state it reached.
		while(!cacheOperation.isDone && Time.time - time < 5)
		    yield return null;
		    
		if( cacheOperation.request.response == null )
		    noResponse = true;
		    
		if( ! noResponse && cacheOperation.request.response.status >= 400 )
		    noResponse = true;
		    
		if( noResponse )
		    Debug.LogError("!!!!!Invalid url: " + itemsXmlUrl + "!!!!!!!!!!!!");
		
		// A fresh download marks the shelf updated and later triggers the copy to items.xml.
		if (!cacheOperation.fromCache) {
			bookShelfItemUpdated = true;
			itemsXmlUpdated = true;
		}

		StreamReader streamReader = null;

		FileInfo theSourceFile = null;

		// Parses whatever copy is on disk, which may be an older cached file when this request
		// timed out or failed.
		theSourceFile = new FileInfo( Application.persistentDataPath + "/bscache/XMLs/" + fileName);
		if( theSourceFile != null && theSourceFile.Exists)
		{		
			streamReader = theSourceFile.OpenText();
			
			string xmlText = string.Empty;
			
			string txt = streamReader.ReadLine();
			
			while(txt != null) {
				// Rebuilds the text line by line with newline endings before parsing.
				xmlText += txt + "\n";
				txt = streamReader.ReadLine();
			}
			
			itemsNode = parser.Parse( xmlText );
			
			streamReader.Close();
		}
		else
		{
			print("Using fallback version of items.xml");
			// With no cached file, the list bundled in Resources is used instead.
			TextAsset fallBackItemsXml = (TextAsset) Resources.Load("BookShelf/XMLs/items", typeof(TextAsset));
			itemsNode = parser.Parse(fallBackItemsXml.text);
		}
		/* Fetch Product List */
		fileName = "products.xml";
		request = new HTTP.Request("get", allProductsUrl + "/" + fileName);
		cacheOperation = HTTP.DiskCache.Instance.Fetch(request, "XMLs", fileName);
		
		time = Time.time;
		while(!cacheOperation.isDone && Time.time - time < 5)
			yield return null;
		noResponse = cacheOperation.request.response == null || cacheOperation.request.response.status >= 400;

		// products.xml is only cached here, not parsed; a failure is just logged and the fetch
		// goes on.
		if ( noResponse )
			print ("!!!!!Invalid url: " + allProductsUrl + "/" + fileName + "!!!!!!!!!!!!");
		else if (!cacheOperation.fromCache ) 
			bookShelfItemUpdated = true;				
		
		/* Images */
		
		print ("Fetching XML Files Finished!");
		
		// The parsed tree is read as arrays of Hashtables keyed by tag name, with attributes under
		// @ plus their name; the first Shelf's Item array lists the products.
		if (itemsNode["Shelf"] == null ) 
		{
			print( "Invalid itemsList XML" );
			fetching = false;
			yield break;
		}
		
		/* See if the node has a child node */
		if (((itemsNode["Shelf"] as UnityScript.Lang.Array)[0] as Hashtable)["Item"] == null)
		{
			print( "Invalid itemsList XML" );
			fetching = false;
			yield break;
		}
		
		/* Get item list count */
		int productListLength = (((itemsNode["Shelf"] as UnityScript.Lang.Array)[0] as Hashtable)["Item"] as UnityScript.Lang.Array).length;
		
		string productName;
		string panelType;
		
		/* Fetch Cover Images for each game */
		for (int i = 0; i < productListLength; i++) 
		{			
			productName = ((((itemsNode["Shelf"] as UnityScript.Lang.Array)[0] as Hashtable)["Item"] as UnityScript.Lang.Array)[i] as Hashtable)["@Product"] as string;
			panelType = ((((itemsNode["Shelf"] as UnityScript.Lang.Array)[0] as Hashtable)["Item"] as UnityScript.Lang.Array)[i] as Hashtable)["@Type"] as string;
			/* Cover Image */
			string coverImageName = panelType.ToLower();
			coverImageName = TextLocalization.GetLocalisedName(coverImageName);
			coverImageName = getScreenSizedName(coverImageName);

			/* Original */
			request = new HTTP.Request("get", allProductsUrl + "/" + productName + "/" + coverImageName + ".jpg");
			
			// Images are cached in a folder named after the product.
			cacheOperation = HTTP.DiskCache.Instance.Fetch(request, productName, coverImageName + ".jpg");
			
			time = Time.time;
			// Each image gets up to ten seconds, one at a time.
			while(!cacheOperation.isDone && Time.time - time < 10)
				yield return null;
			noResponse = cacheOperation.request.response == null || cacheOperation.request.response.status >= 400;

			/* If not from cache gameObject updated */
			if (!cacheOperation.fromCache )
				bookShelfItemUpdated = true;


			/* If language version missing fallback */
			if ( noResponse )
			{
				// When the localised image fails, the English one is tried without localisation,
				// for example large_en@2x.
				coverImageName = panelType.ToLower();
				coverImageName = coverImageName + "_en";
				coverImageName = getScreenSizedName(coverImageName);

				/* Original */
				request = new HTTP.Request("get", allProductsUrl + "/" + productName + "/" + coverImageName + ".jpg");
				
				cacheOperation = HTTP.DiskCache.Instance.Fetch(request, productName, coverImageName + ".jpg");
				
				time = Time.time;
				while(!cacheOperation.isDone && Time.time - time < 10)
					yield return null;
				
				/* If not from cache gameObject updated */
				if (!cacheOperation.fromCache )
					bookShelfItemUpdated = true;			
			}
			
		}//for
        
        FileInfo theSourceFile2 = null;
        // If items.xml does not exist yet, the side file is copied even when the list came from
        // cache.
        theSourceFile2 = new FileInfo( Application.persistentDataPath + "/bscache/XMLs/items.xml");
        
        if (theSourceFile2 == null || theSourceFile2.Exists == false)
            itemsXmlUpdated = true;
        
        if (itemsXmlUpdated)
        {
            theSourceFile2 = new FileInfo(Application.persistentDataPath + "/bscache/XMLs/items_PARALEL.xml");
            if (theSourceFile2 != null && theSourceFile2.Exists)
            {
                // items.xml is overwritten only after every cover request above has finished or
                // timed out.
                File.Copy(Application.persistentDataPath + "/bscache/XMLs/items_PARALEL.xml", Application.persistentDataPath + "/bscache/XMLs/items.xml", true);
                bookShelfItemUpdated = true;
            }
        }
        
		/* Fetch icon for default workspace on iOS only */
		for (int j = 0; j < productListLength && platform == "iOS"; j++) 
		{
			// Runs only when platform is iOS; each product's icon goes into its product folder.
			productName = ((((itemsNode["Shelf"] as UnityScript.Lang.Array)[0] as Hashtable)["Item"] as UnityScript.Lang.Array)[j] as Hashtable)["@Product"] as string;
			
			/* Icon Image */
			string iconName = "icon";
			iconName = getScreenSizedName(iconName);
			
			/* Icon */
			request = new HTTP.Request("get", allProductsUrl + "/" + productName + "/" + iconName + ".jpg");
			
			cacheOperation = HTTP.DiskCache.Instance.Fetch(request, productName, iconName + ".jpg");
			
			time = Time.time;
			while(!cacheOperation.isDone && Time.time - time < 10)
				yield return null;
			
			if (!cacheOperation.fromCache )
				bookShelfItemUpdated = true;
		}
		

		/* Set updated after file writing is complete */
		if (bookShelfItemUpdated == true) 
			bookShelfUpdated  = true;
		
		// Cleared last, so a resume while the fetch runs cannot start another.
		fetching = false;	
	}//fetchAssets

	
	/// <summary>
	/// Polled by the shelf. The shelf acknowledges with bookShelfUpdateReceived, which clears the
	/// flag until the next fetch finds changes.
	/// </summary>
	public virtual bool isBookShelfUpdated () 
	{
		return bookShelfUpdated;
	}
	
	public virtual  void bookShelfUpdateReceived () 
	{
		bookShelfUpdated = false;
	}
	
	public virtual  void OnApplicationPause(bool pauseStatus) 
	{
		// Only a resume (pauseStatus false) after Start's first launch, with no fetch running,
		// starts a new fetch.
		if (pauseStatus == false && fetchingAvailable == true && !fetching)
            StartCoroutine( fetchAssets());
	}
	
	public virtual string getScreenSizedName(string str)
	{
		// Scale 2 appends @2x and scale 3 appends @4x; scale 1 keeps the name, so icon stays icon.
		switch(screenScale)
		{
		case 2:
			str = str + "@2x";
			break;
		case 3:
			str = str + "@4x";
			break;		
		default:
			str = str + string.Empty;
			break;			
		}

		return str;		
	}//getScreenSizedName
}//class
