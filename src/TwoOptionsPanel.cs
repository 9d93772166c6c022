/*
 * A purchase dialogue that offers two choices, buying everything or buying only the item
 * IAPManager currently holds as requested, and it also offers restore. Start builds the localized
 * labels, with prices that are looked up lazily and cached on the IAP elements. It then registers
 * the panel with UIMenu so that Escape can close it. Each buy button sets IAPManager's requested
 * element before UIMenu shows the parent gate. Closing unregisters the panel and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using Utopia;

[System.Serializable]
public class TwoOptionsPanel : MonoBehaviour
{

    public Text unlockAllText;
    public Text iapText;
    public Image iapImage;
    public Text restorePurchasesText;
    string initRequestedIAPItemKey;

    public void Start ()
    {
        // The key is captured before anything else changes the requested element.
        // BuyAllButtonTapped overwrites requestedIAPElement, so BuyIAPButtonTapped looks the
        // single item up again by this key.
        initRequestedIAPItemKey = IAPManager.Instance.requestedIAPElement.iapName;

        IAPElement iapElement = IAPManager.Instance.requestedIAPElement;

        unlockAllText.text = TextLocalization.GetString ("Unlock-All");
        // The localized string carries literal backslash-n sequences, and this turns them into
        // real line breaks.
        unlockAllText.text = unlockAllText.text.Replace ("\\n", "\n");

        // A price fetched from the store is stored back on the element, so later panels skip the
        // lookup. If it is still empty, the price line is left out.
        if (string.IsNullOrEmpty (IAPManager.Instance.iapElementsDict ["BuyAll"].price)) {
            IAPManager.Instance.iapElementsDict ["BuyAll"].price = InAppPurchaseFactory.Instance.GetLocalizedPriceForSKU ("BuyAll");
        }

        if (!string.IsNullOrEmpty (IAPManager.Instance.iapElementsDict ["BuyAll"].price)) {
            // SE versions show the price in red through a rich-text color tag.
            if (VersionController.Instance.version == ProductVersion.iOS_SE || VersionController.Instance.version == ProductVersion.Google_SE) {
                unlockAllText.text += "\n<color=#FF0000>" + IAPManager.Instance.iapElementsDict ["BuyAll"].price + "</color>";
            } else {
                unlockAllText.text += "\n" + IAPManager.Instance.iapElementsDict ["BuyAll"].price;
            }
        }

        iapText.text = TextLocalization.GetString ("Unlock-" + iapElement.iapName);

        if (string.IsNullOrEmpty (iapElement.price)) {
            iapElement.price = InAppPurchaseFactory.Instance.GetLocalizedPriceForSKU (iapElement.iapName);	
        }

        if (!string.IsNullOrEmpty (iapElement.price)) {
            iapText.text += "\n" + iapElement.price;
        }

        iapImage.sprite = iapElement.icon;

        restorePurchasesText.text = TextLocalization.GetString ("RestorePurchases");

        // Registering puts this panel on top of UIMenu's dialogue list, so Escape calls fadeTapped
        // on it.
        UIMenu.Instance.RegisterDialogue (gameObject);
    }

    public void BuyAllButtonTapped ()
    {
        Debug.Log ("Tapped BuyAll");

        IAPManager.Instance.requestedIAPElement = IAPManager.Instance.iapElementsDict ["BuyAll"];

        UIMenu.Instance.DisplayIAPParentGate ();
    }

    public void BuyIAPButtonTapped ()
    {
        Debug.Log ("Tapped Buy IAP");

        IAPManager.Instance.requestedIAPElement = IAPManager.Instance.iapElementsDict [initRequestedIAPItemKey];

        UIMenu.Instance.DisplayIAPParentGate ();
    }

    public void RestorePurchasesTapped ()
    {
        Debug.Log ("Tapped Restore");

        IAPManager.Instance.StartRestorePurchasesProcess ();

        UIMenu.Instance.ResetMainMenuRect ();

        fadeTapped ();
    }

    /// <summary>
    /// UIMenu.Update calls this method by name through SendMessage, so renaming it breaks Escape
    /// handling. The panel unregisters before it destroys itself so the dialogue list does not keep
    /// it.
    /// </summary>
    public void fadeTapped ()
    {
        UIMenu.Instance.ResetMainMenuRect ();

        UIMenu.Instance.UnregisterDialogue (gameObject);

        Destroy (gameObject);
    }

}
