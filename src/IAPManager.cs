using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class IAPManager : MonoBehaviour
{
	public IAPElement[] iapElements;
	public Dictionary<string, IAPElement> iapElementsDict;
	
	[System.NonSerialized]
	public static IAPManager Instance;
	
	[HideInInspector]
	public bool[] levelUnlockStatuses;
	
	[HideInInspector]
	public IAPElement requestedIAPElement;
	[HideInInspector]
	public bool purchaseInProgress;
	
	public virtual void  Awake()
	{
		Instance = this;
		
		levelUnlockStatuses = new bool[Application.levelCount];
		
		for(int i = 0; i < levelUnlockStatuses.Length; i++)
			levelUnlockStatuses[i] = true;
			
		iapElementsDict = new Dictionary<string, IAPElement>();
		foreach(IAPElement iapElement in iapElements)
		{
			iapElementsDict.Add(iapElement.iapName, iapElement);
			for(int levelIndex = iapElement.levelStartIndex; levelIndex <= iapElement.levelEndIndex
				&& levelIndex < levelUnlockStatuses.Length; levelIndex++)
				levelUnlockStatuses[levelIndex] = false;		
		}
		
		DontDestroyOnLoad(gameObject);
	}
	
	public virtual void  Start()
	{
		UpdateIAPStatus();
	}
	
	public virtual void  UpdateIAPStatus()
	{
		int levelIndex;
		foreach(IAPElement tmpIAPElement in iapElements)
		{
			tmpIAPElement.purchased = VersionController.Instance.version == ProductVersion.iOS_Global || PlayerPrefs.GetInt("BuyAllPurchased", 0) == 1 ||
				PlayerPrefs.GetInt(tmpIAPElement.iapName + "Purchased", 0) == 1;
			for(levelIndex = tmpIAPElement.levelStartIndex; levelIndex <= tmpIAPElement.levelEndIndex
				&& levelIndex < levelUnlockStatuses.Length; levelIndex++)
				levelUnlockStatuses[levelIndex] = tmpIAPElement.purchased;
			
			if(tmpIAPElement.lockIcon != null)
				tmpIAPElement.lockIcon.SetActive(! tmpIAPElement.purchased);
		}
	}
	
	public virtual void  StartBuyProcess( IAPElement iapElement  )
	{
		Debug.Log("StartBuyProcess: " +  iapElement.iapName);
			
		UIMenu.Instance.DestroyTwoOptionsWindow();
		UIMenu.Instance.ResetMainMenuRect();
		
		if(Utopia.InAppPurchaseFactory.Instance.IsSKUOwned(iapElement.iapName))
		{	
			Unlock(iapElement);
			return;
		}
		
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{	
			return;
		}
		else
		{
			requestedIAPElement = iapElement;
			
			purchaseInProgress = true;
			
			print("FLUX Buying Item: " + iapElement.iapName);
			
			System.Delegate cbDelgate = null;
			cbDelgate = System.Delegate.CreateDelegate(typeof(Utopia.OnPurchaseCompleteDelegate), this, "purchaseCallback");
			
			Utopia.InAppPurchaseFactory.Instance.PurchaseSKU(
				iapElement.iapName,
				(Utopia.OnPurchaseCompleteDelegate)cbDelgate
			);
		}
	}
	
	public virtual void  purchaseCallback( Utopia.InAppPurchaseResult result  )
	{
		purchaseInProgress = false;
		
		UIMenu.Instance.DestroyPurchaseInProgressWindow();
		
		switch(result)
		{
			case Utopia.InAppPurchaseResult.SUCCEEDED:
				print("IAP Response UT_IN_APP_PURCHASE_RESULT_SUCCEEDED");
				Unlock(requestedIAPElement);
				
				string localProductID = string.Empty;
	#if UNITY_ANDROID
				localProductID = "com.example.app.free.android";
	#endif
				
				Utopia.InAppPurchaseFactory.Instance.SERegisterPurchase(requestedIAPElement.iapName, localProductID,false);
				break;
				
			case Utopia.InAppPurchaseResult.ALREADY_OWNED:
				print("IAP Response UT_IN_APP_PURCHASE_RESULT_ALREADY_OWNED");
				Unlock(requestedIAPElement);
				break;
				
			case Utopia.InAppPurchaseResult.CANCELLED:
				print("IAP Response UT_IN_APP_PURCHASE_RESULT_CANCELLED");
				break;
				
			case Utopia.InAppPurchaseResult.FAILED:
				print("IAP Response UT_IN_APP_PURCHASE_RESULT_FAILED");
				UIMenu.Instance.DisplayPurchaseFailedPrefab();
				break;
				
			default:
				print("IAP Response DEFAULT - should not have gotten here!");
				break;
		}
	}
	
	public virtual void  StartRestorePurchasesProcess()
	{
		Debug.Log("StartRestorePurchasesProcess");
		foreach(IAPElement iapElement in iapElements)
			if(Utopia.InAppPurchaseFactory.Instance.IsSKUOwned(iapElement.iapName))			
				Unlock(iapElement);
	}
	
	public virtual void  Unlock( IAPElement iapElement  )
	{
		iapElement.purchased = true;
		PlayerPrefs.SetInt(iapElement.iapName + "Purchased", 1);
		PlayerPrefs.Save();
		UpdateIAPStatus();
	}
}
