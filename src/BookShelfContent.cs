/*
 * Builds the products array shown on a bookshelf by merging two XML documents: a shelf list of
 * items that name products, and a product catalogue with per-platform store links. Start finds the
 * BookShelfAssetLoader object, picks a screen scale, waits briefly and runs fillProductsArray. A
 * polling coroutine then reruns it whenever the loader reports an update. Each XML comes from a
 * cached file under the persistent data path when one exists, otherwise from a bundled resource.
 * For each item, fillProductsArray looks up its product node, requires a live, non-empty store URL
 * and a loadable cover image, and keeps the survivors in shelf order.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;

using UnityScript.Lang;

using Array = UnityScript.Lang.Array;
using Object = UnityEngine.Object;

[Serializable]
public partial class BookShelfContent : MonoBehaviour
{
	// Outputs - Products
	public Product[] products;
	// Internals
	private XMLParser parser = new XMLParser();
	/// <summary>
	/// Resolution tier set in Start from Screen.height: 1 up to 400 pixels, 2 above 400, 3 above
	/// 1000. getScreenSizedName maps it to an image-name suffix.
	/// </summary>
	private int screenScale = 1;
	/// <summary>
	/// When true, fillProductsArray logs the catalogue node listing and the reason each item is
	/// dropped or kept.
	/// </summary>
	public bool debugXMLs = false;
	private bool userLookedAtUpdatedBookShelf = false;
	private AndroidPlatforms androidPlatform;
	// Other script connections
	private BookShelfAssetsLoader assetLoaderScript;
	private GameObject priveTecButton;
	public virtual IEnumerator Start()
	{
		print(Application.persistentDataPath);
		// Kept across scene loads so the products array and the polling coroutine persist.
		Object.DontDestroyOnLoad(gameObject);
		GameObject assetLoader = GameObject.Find("BookShelfAssetLoader");
		assetLoaderScript = assetLoader == null ? null : (BookShelfAssetsLoader)assetLoader.GetComponent(typeof(BookShelfAssetsLoader));
		// The loader is required because it supplies androidPlatform and the update flag polled
		// later. Without it the object destroys itself and the coroutine ends.
		if (assetLoaderScript == null)
		{
			Debug.LogError("BookShelfAssetLoader not instantiated, destroying Bookshelf!!!");
			Object.Destroy(gameObject);
			yield break;
		}
		androidPlatform = assetLoaderScript.androidPlatform;
		screenScale = 1;
		if (Screen.height > 400)
		{
			screenScale = 2;
		}
		// Checked after the 400 test so it overrides it. For example, a height of 1200 gives 2
		// then 3, while a height of 800 stays at 2.
		if (Screen.height > 1000)
		{
			screenScale = 3;
		}
		yield return new WaitForSeconds(0.1f);
		// An unset key reads as 1, which takes the first branch.
		if (PlayerPrefs.GetInt("UserLookedAtLatestBookshelf", 1) == 1)
		{
			fillProductsArray(false);
		}
		else
		{
			fillProductsArray(true);
		}
		// Polling starts only after the first fill, so products is populated before any update
		// pass can replace it.
		StartCoroutine_Auto(checkForUpdatesFromAssetLoader());
	}

	/// <summary>
	/// Loops for the object's lifetime, checking every half second. The loader is told the update
	/// was received before the refill runs.
	/// </summary>
	public virtual IEnumerator checkForUpdatesFromAssetLoader()
	{
		while (true)
		{
			if (assetLoaderScript.isBookShelfUpdated())
			{
				print("!!!!!!!!!!!!!!!BookShelfUpdated!!!!!!!!!!!!!!");
				assetLoaderScript.bookShelfUpdateReceived();
				fillProductsArray(true);
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Rebuilds the product list from scratch on each call. products is assigned only when the
	/// shelf XML has a Shelf node with Item children; otherwise it keeps its previous value.
	/// </summary>
	public virtual void fillProductsArray(bool bookShelfItemUpdated)
	{
		string platformForHTTP = null;
		XMLNode itemsList = null;
		XMLNode productList = null;
		StreamReader textReader = null;
		FileInfo fileReader = null;
		string xmlString = null;
		string readLine = null;
		// Key used to select the store, URL-scheme and production sub-nodes for this build. Any
		// platform value other than the one tested uses the second key.
		if (androidPlatform == AndroidPlatforms.Amazon)
		{
			platformForHTTP = "Android.Amazon";
		}
		else
		{
			platformForHTTP = "Android.GooglePlay";
		}
		ProductVersion currentVersion = VersionController.Instance.version;
		// A downloaded copy under bscache takes precedence over the bundled resource.
		fileReader = new FileInfo(Application.persistentDataPath + "/bscache/XMLs/items.xml");
		if (fileReader != null && fileReader.Exists)
		{
			textReader = fileReader.OpenText();
			xmlString = string.Empty;
			readLine = textReader.ReadLine();
			// Reassembles the file line by line, adding newline terminators, before parsing.
			for (;(readLine != null); readLine = textReader.ReadLine())
			{
				xmlString = xmlString + readLine + "\n";
			}
			itemsList = parser.Parse(xmlString);
			textReader.Close();
		}
		else
		{
			// With no cached file, SE versions load their own bundled variant.
			string itemsBSXMLPath = (currentVersion == ProductVersion.iOS_SE || currentVersion == ProductVersion.Google_SE) ? "BookShelf/XMLs/itemsSE" : "BookShelf/XMLs/items";
			TextAsset itemTextAsset = (TextAsset)Resources.Load(itemsBSXMLPath, typeof(TextAsset));
			itemsList = parser.Parse(itemTextAsset.text);
		}
		fileReader = new FileInfo(Application.persistentDataPath + "/bscache/XMLs/products.xml");
		if (fileReader != null && fileReader.Exists)
		{
			textReader = fileReader.OpenText();
			xmlString = string.Empty;
			readLine = textReader.ReadLine();
			for (;(readLine != null); readLine = textReader.ReadLine())
			{
				xmlString = xmlString + readLine + "\n";
			}
			productList = parser.Parse(xmlString);
			textReader.Close();
		}
		else
		{
			string productsBSXMLPath = (currentVersion == ProductVersion.iOS_SE || currentVersion == ProductVersion.Google_SE) ? "BookShelf/XMLs/productsSE" : "BookShelf/XMLs/products";
			TextAsset productTextAsset = (TextAsset)Resources.Load(productsBSXMLPath, typeof(TextAsset));
			productList = parser.Parse(productTextAsset.text);
		}
		Array tempProducts = new Array();
		Product tempProduct = null;
		bool showProduct = false;
		// Both the Shelf node and its Item list must exist; if either is missing, products is left
		// unchanged.
		if (itemsList["Shelf"] == null)
		{
			print("Invalid itemsList XML");
		}
		else if (((itemsList["Shelf"] as Array)[0] as Hashtable)["Item"] == null)
		{
			print("Invalid itemsList XML");
		}
		else
		{
			// The parsed tree stores each child element name as a key holding an Array of nodes;
			// index 0 takes the first element of that name.
			int itemsListLength = (((itemsList["Shelf"] as Array)[0] as Hashtable)["Item"] as Array).length;
			int productsListLength = (((productList["Products"] as Array)[0] as Hashtable)["Product"] as Array).length;
			// Catalogue nodes are copied into a plain array once so each item can search them by
			// @Name.
			XMLNode[] productNodes = new XMLNode[productsListLength];
			if (debugXMLs)
			{
				print("--------Listing nodes!!!!!!!!!!!!!-------------");
			}
			for (int productNodeIter = 0; productNodeIter < productsListLength; productNodeIter++)
			{
				productNodes[productNodeIter] = (((productList["Products"] as Array)[0] as Hashtable)["Product"] as Array)[productNodeIter] as XMLNode;
				if (debugXMLs)
				{
					print(productNodeIter + ". " + productNodes[productNodeIter]["@Name"]);
				}
			}
			if (debugXMLs)
			{
				print("--------Listing nodes end!!!!!!!!!-------------");
			}
			for (int itemsIter = 0; itemsIter < itemsListLength; ++itemsIter)
			{
				// Reset for each item so a failure on one item does not carry into the next.
				showProduct = true;
				tempProduct = null;
				string productName = ((((itemsList["Shelf"] as Array)[0] as Hashtable)["Item"] as Array)[itemsIter] as Hashtable)["@Product"] as string;
				// Linear search: when several catalogue entries share a name the first wins, and
				// no match yields null.
				XMLNode productNode = findProductDetailsNode(productName, productNodes);
				if (debugXMLs)
				{
					Debug.LogWarning(productName);
				}
				if (productNode != null)
				{
					// An item survives only when its product has a store entry for this platform
					// whose @IsLive is exactly "True" and whose @URL is non-empty. Otherwise
					// tempProduct stays null or showProduct is cleared.
					if (((productNode["StoreURL"] as Array)[0] as Hashtable)[platformForHTTP] != null)
					{
						if ((((((productNode["StoreURL"] as Array)[0] as Hashtable)[platformForHTTP] as Array)[0] as Hashtable)["@IsLive"] as string) == "True")
						{
							tempProduct = new Product();
							tempProduct.url = (((((productNode["StoreURL"] as Array)[0] as Hashtable)[platformForHTTP] as Array)[0] as Hashtable)["@URL"] as string);
							if (tempProduct.url == string.Empty)
							{
								showProduct = false;
								if (debugXMLs)
								{
									Debug.LogError(productName + " doesn't have a good URL link!");
								}
							}
							else
							{
								if (platformForHTTP == "iOS")
								{
									tempProduct.appleID = convertIOSLinkToAppleID(tempProduct.url);
								}
							}
						}
						else
						{
							if (debugXMLs)
							{
								Debug.LogError(productName + " is not set to 'Live'!");
							}
						}
					}
					else
					{
						if (debugXMLs)
						{
							Debug.LogError(productName + " doesn't have a " + platformForHTTP + " link!");
						}
					}
				}
				else
				{
					if (debugXMLs)
					{
						Debug.LogError(productName + " doesn't have a product node!");
					}
				}
				// Past this point the product has a live store entry, but it can still be dropped
				// for an empty URL or a missing cover image.
				if (tempProduct != null)
				{
					tempProduct.name = productName;
					tempProduct.panelType = ((((itemsList["Shelf"] as Array)[0] as Hashtable)["Item"] as Array)[itemsIter] as Hashtable)["@Type"] as string;
					string strapImageName = null;
					// The strap image is optional. Its name is localised and then given the screen
					// suffix; an absent attribute leaves an empty name.
					if (((((itemsList["Shelf"] as Array)[0] as Hashtable)["Item"] as Array)[itemsIter] as Hashtable)["@Strap"] != null)
					{
						print("Getting strap image name for: " + productName);
						strapImageName = (((((itemsList["Shelf"] as Array)[0] as Hashtable)["Item"] as Array)[itemsIter] as Hashtable)["@Strap"] as string);
						strapImageName = TextLocalization.GetLocalisedName(strapImageName);
						strapImageName = getScreenSizedName(strapImageName);
					}
					else
					{
						strapImageName = string.Empty;
					}
					tempProduct.strapImageName = strapImageName;
					// The cover name comes from the item's @Type: lower-cased, localised, then
					// suffixed. For example, "Featured" at scale 2 becomes the localised
					// "featured" plus "@2x".
					string imageName = tempProduct.panelType.ToLower();
					imageName = TextLocalization.GetLocalisedName(imageName);
					imageName = getScreenSizedName(imageName);
					// Tries the cached JPG first, then a bundled texture at the same relative
					// path.
					fileReader = new FileInfo(Application.persistentDataPath + "/bscache/" + productName + "/" + imageName + ".jpg");
					if (fileReader != null && fileReader.Exists)
					{
						// The 4x4 size is only initial; LoadImage resizes the texture to the
						// decoded image.
						tempProduct.coverImage = new Texture2D(4, 4, TextureFormat.RGB24, false);
						tempProduct.coverImage.wrapMode = TextureWrapMode.Clamp;
						tempProduct.coverImage.LoadImage(File.ReadAllBytes(Application.persistentDataPath + "/bscache/" + productName + "/" + imageName + ".jpg"));
					}
					else
					{
						tempProduct.coverImage = (Texture2D)Resources.Load("BookShelf/Products/" + productName + "/" + imageName, typeof(Texture2D));
					}
					// Fallback chain: the localised name first, then the "_en" name with the
					// screen suffix (only for non-English system languages), then the bundled
					// "_en@2x" resource.
					if (tempProduct.coverImage == null)
					{
						if (Application.systemLanguage != SystemLanguage.English)
						{
							imageName = tempProduct.panelType.ToLower();
							imageName = imageName + "_en";
							imageName = getScreenSizedName(imageName);
							fileReader = new FileInfo(Application.persistentDataPath + "/bscache/" + productName + "/" + imageName + ".jpg");
							if (fileReader != null && fileReader.Exists)
							{
								tempProduct.coverImage = new Texture2D(4, 4, TextureFormat.RGB24, false);
								tempProduct.coverImage.wrapMode = TextureWrapMode.Clamp;
								tempProduct.coverImage.LoadImage(File.ReadAllBytes(Application.persistentDataPath + "/bscache/" + productName + "/" + imageName + ".jpg"));
							}
							else
							{
								tempProduct.coverImage = (Texture2D)Resources.Load("BookShelf/Products/" + productName + "/" + imageName, typeof(Texture2D));
							}
						}
					}
					if (tempProduct.coverImage == null)
					{
						imageName = tempProduct.panelType.ToLower();
						// This last attempt ignores screenScale and the cache and requests only
						// the bundled @2x English resource.
						imageName = imageName + "_en" + "@2x";
						tempProduct.coverImage = (Texture2D)Resources.Load("BookShelf/Products/" + productName + "/" + imageName, typeof(Texture2D));
					}
					// A product with no image from any source is dropped.
					if (tempProduct.coverImage == null)
					{
						showProduct = false;
						if (debugXMLs)
						{
							Debug.LogError(productName + " doesn't have a good image!");
						}
					}
					if (showProduct)
					{
						if (platformForHTTP == "iOS")
						{
							string iconImageName = "icon";
							iconImageName = getScreenSizedName(iconImageName);
							fileReader = new FileInfo(Application.persistentDataPath + "/bscache/" + productName + "/" + iconImageName + ".jpg");
							if (fileReader != null && fileReader.Exists)
							{
								tempProduct.iconImage = new Texture2D(4, 4, TextureFormat.RGB24, false);
								tempProduct.iconImage.wrapMode = TextureWrapMode.Clamp;
								tempProduct.iconImage.LoadImage(File.ReadAllBytes(Application.persistentDataPath + "/bscache/" + productName + "/" + iconImageName + ".jpg"));
							}
							else
							{
								tempProduct.iconImage = (Texture2D)Resources.Load("BookShelf/Products/" + productName + "/" + iconImageName, typeof(Texture2D));
							}
						}
						// The URL scheme and the IDs below are optional. Missing nodes leave the
						// fields at their defaults and only log when debugXMLs is set.
						if (((productNode["URLScheme"] as Array)[0] as Hashtable)[platformForHTTP] != null)
						{
							tempProduct.urlScheme = (((((productNode["URLScheme"] as Array)[0] as Hashtable)[platformForHTTP] as Array)[0] as Hashtable)["@Scheme"] as string);
						}
						else
						{
							if (debugXMLs)
							{
								print(productName + " doesn't have a URL Scheme for " + platformForHTTP);
							}
						}
						if (productNode["Swrve"] != null)
						{
							if (((productNode["Swrve"] as Array)[0] as Hashtable)["Staging"] != null)
							{
								if (((((productNode["Swrve"] as Array)[0] as Hashtable)["Staging"] as Array)[0] as Hashtable)["Default"] != null)
								{
									string stagingGameID = ((((((productNode["Swrve"] as Array)[0] as Hashtable)["Staging"] as Array)[0] as Hashtable)["Default"] as Array)[0] as Hashtable)["@GameID"] as string;
									// A non-numeric or out-of-range ID is stored as 0.
									if (!Int32.TryParse(stagingGameID, out tempProduct.swrveStagingDefaultGameID))
									{
										tempProduct.swrveStagingDefaultGameID = 0;
									}
									tempProduct.swrveStagingDefaultAPIKey = ((((((productNode["Swrve"] as Array)[0] as Hashtable)["Staging"] as Array)[0] as Hashtable)["Default"] as Array)[0] as Hashtable)["@APIKey"] as string;
								}
								else
								{
									if (debugXMLs)
									{
										print(tempProduct.name + " doesn't have a Swerve Staging Default");
									}
								}
							}
							else
							{
								if (debugXMLs)
								{
									print(tempProduct.name + " doesn't have a Swerve Staging");
								}
							}
							// Production IDs are chosen by platform key, while staging uses a
							// single Default node.
							if (((productNode["Swrve"] as Array)[0] as Hashtable)["Production"] != null)
							{
								if (((((productNode["Swrve"] as Array)[0] as Hashtable)["Production"] as Array)[0] as Hashtable)[platformForHTTP] != null)
								{
									string productionGameID = ((((((productNode["Swrve"] as Array)[0] as Hashtable)["Production"] as Array)[0] as Hashtable)[platformForHTTP] as Array)[0] as Hashtable)["@GameID"] as string;
									if (!Int32.TryParse(productionGameID, out tempProduct.swrveProductionGameID))
									{
										tempProduct.swrveProductionGameID = 0;
									}
									tempProduct.swrveProductionAPIKey = ((((((productNode["Swrve"] as Array)[0] as Hashtable)["Production"] as Array)[0] as Hashtable)[platformForHTTP] as Array)[0] as Hashtable)["@APIKey"] as string;
								}
								else
								{
									if (debugXMLs)
									{
										print(tempProduct.name + " doesn't have a Swerve Production for " + platformForHTTP);
									}
								}
							}
							else
							{
								if (debugXMLs)
								{
									print(tempProduct.name + " doesn't have a Swerve Production");
								}
							}
						}
					}
					if (debugXMLs)
					{
						Debug.LogWarning("Trying to push " + productName + "...");
					}
					if (showProduct)
					{
						tempProducts.Push(tempProduct);
						if (debugXMLs)
						{
							Debug.LogWarning("Pushing " + productName + "!!!");
						}
					}
				}
			}
			// Converts the collected list to a typed array; an empty list still replaces the
			// previous products.
			products = tempProducts.ToBuiltin(typeof(Product)) as Product[];
		}
	}

	public virtual XMLNode findProductDetailsNode(string productName, XMLNode[] productNodes)
	{
		for (int productNodesIter = 0; productNodesIter < productNodes.Length; productNodesIter++)
		{
			if (object.Equals(productNodes[productNodesIter]["@Name"], productName))
			{
				return productNodes[productNodesIter];
			}
		}
		print("Returning null");
		return null;
	}

	public virtual string getScreenSizedName(string str)
	{
		if (screenScale == 2)
		{
			str = str + "@2x";
		}
		else if (screenScale == 3)
		{
			str = str + "@4x";
		}
		else
		{
			str = str + string.Empty;
		}
		return str;
	}

	/// <summary>
	/// Finds the "app/id" marker and returns the run of digits right after it; for example,
	/// ".../app/id123456?mt=8" gives 123456. Without the marker the scan starts at index 0, so a
	/// link not beginning with digits yields 0. Digit runs too large for an int also give 0.
	/// </summary>
	public virtual int convertIOSLinkToAppleID(string iOSLink)
	{
		int appleIDStart = 0;
		for (int i = 0; i < iOSLink.Length - 6; i++)
		{
			string window = string.Empty + iOSLink[i] + iOSLink[i + 1] + iOSLink[i + 2] + iOSLink[i + 3] + iOSLink[i + 4] + iOSLink[i + 5];
			if (window == "app/id")
			{
				appleIDStart = i + 6;
				// Moving i past the bound ends the search at the first match.
				i = iOSLink.Length;
			}
		}
		string appleIDStr = string.Empty;
		for (int j = appleIDStart; j < iOSLink.Length; j++)
		{
			if (isNumber(iOSLink[j]))
			{
				appleIDStr = appleIDStr + iOSLink[j];
			}
			else
			{
				// Stops collecting at the first non-digit.
				j = iOSLink.Length;
			}
		}
		print(appleIDStr);
		int appleID = 0;
		if (!Int32.TryParse(appleIDStr, out appleID))
		{
			appleID = 0;
		}
		return appleID;
	}

	bool isNumber(char c)
	{
		return c >= '0' && c <= '9';
	}
}
