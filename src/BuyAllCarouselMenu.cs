/*
 * Runs a purchase dialog. Start sizes its panel to fit the content and builds a cross-fading
 * carousel from a Resources sprite sheet, with one breadcrumb toggle per sprite. It also registers
 * the dialog with UIMenu and fills its text from TextLocalization. The carousel is a coroutine
 * guarded by doCarouselID, so tapping a breadcrumb starts a new run at that index and the old run
 * ends at its next check. Buying stores the requested IAP element and shows the parent gate.
 * Restoring and closing both reset the main menu rect, unregister the dialog and destroy it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

[System.Serializable]
public class BuyAllCarouselMenu : MonoBehaviour {

	public RectTransform mainPanelRect;
	public VerticalLayoutGroup mainPanelLayoutGroup;
	public RectTransform[] vertSpaceRects;
	public ScrollRect scrollRect;

	public Image carouselImageHolder;
	public string carouselSpriteSheetPath = "CarouselImages/CarouselImages";
	public float carouselWaitTime = 2f;
	public float fadeDuration = 0.67f;

    public Toggle breadcrumbToggle;

	public Text title;
	public Text paragraph;
	public RectTransform paragraphSpacer;
	public RectTransform bulletPointRect;

	public Text buyButtonText;
	public Text restoreButtonText;

	private Sprite[] carouselSprites;
    private Toggle[] toggles;

	private Image carouselImageHolderA;
	private Image carouselImageHolderB;

	/// <summary>
	/// Each DoCarousel call increments this; a loop whose captured copy no longer matches stops
	/// changing the images.
	/// </summary>
	private int doCarouselID;

	// Use this for initialization
	void Start () {
		StartCoroutine(AdjustVerticalSize());
		MakeCarousel();
		StartCoroutine(DoCarousel(0));

		UIMenu.Instance.RegisterDialogue(gameObject);

		PopulateWithLocalizedText();
	}

	public void MakeCarousel(){ 
		carouselImageHolderA = carouselImageHolder;
		// The clone is placed first in the shared parent, so it is drawn behind the original.
		carouselImageHolderB = Instantiate(carouselImageHolderA) as Image;
		carouselImageHolderB.rectTransform.SetParent(carouselImageHolderA.rectTransform.parent, false);
		carouselImageHolderB.rectTransform.SetAsFirstSibling();

        // One toggle is cloned per sprite, so their counts match, and the template toggle is
        // destroyed afterwards; the sheet must hold at least one sprite, because DoCarousel takes
        // the index modulo the sprite count.
        object[] sheet = Resources.LoadAll(carouselSpriteSheetPath, typeof(Sprite));

		carouselSprites = new Sprite[sheet.Length];
        toggles = new Toggle[sheet.Length];

		for(int i = 0; i < carouselSprites.Length; i++){
			carouselSprites[i] = sheet[i] as Sprite;
            toggles[i] = Instantiate(breadcrumbToggle) as Toggle;
            toggles[i].targetGraphic.rectTransform.SetParent(breadcrumbToggle.targetGraphic.rectTransform.parent, false);
		}

		Destroy(breadcrumbToggle.gameObject);
	}
	
    public IEnumerator DoCarousel(int startIndex){
		doCarouselID++;
		int internalID = doCarouselID;
		int index = startIndex;

		float startTime = 0;

		Image activeImage = null;
		Image inactiveImage = null;

		while(internalID == doCarouselID){
			// The image now in front, which faded out last round, becomes the active one; moving
			// it to the back and loading the next sprite leaves the previous sprite on top to fade
			// away over it.
			if(carouselImageHolderA.rectTransform.GetSiblingIndex() < carouselImageHolderB.rectTransform.GetSiblingIndex()){
				activeImage = carouselImageHolderB;
				inactiveImage = carouselImageHolderA;
			} else {
				activeImage = carouselImageHolderA;
				inactiveImage = carouselImageHolderB;
			}

			activeImage.enabled = true;
			activeImage.rectTransform.SetAsFirstSibling();
			// With 5 sprites, index 7 shows sprite 2, and the matching toggle is switched on
			// below.
			activeImage.sprite = carouselSprites[index%carouselSprites.Length];
			Color c = activeImage.color;
			c.a = 1;
			activeImage.color = c;
			
			startTime = Time.realtimeSinceStartup;

			for(int i = 0; i < toggles.Length; i++)
				toggles[i].isOn = i== (index%carouselSprites.Length);
			
			while(Time.realtimeSinceStartup - startTime < fadeDuration && doCarouselID == internalID){
				c = inactiveImage.color;
				// With fadeDuration 0.67, the alpha is 0.5 at 0.335 s.
				c.a = Mathf.Lerp(1, 0, (Time.realtimeSinceStartup-startTime)/fadeDuration);
				inactiveImage.color = c;
				
				yield return null;
			}
			
			// A superseded run leaves the images to the newer run.
			if(doCarouselID == internalID)
				inactiveImage.enabled = false;
			
			index++;
			
			startTime = Time.realtimeSinceStartup;
			while(Time.realtimeSinceStartup - startTime < carouselWaitTime && doCarouselID == internalID){
				yield return null;
			}
		}
	}

	public IEnumerator AdjustVerticalSize() {
		yield return null;

		float sectionsHeight = 0;
		for(int i = 0; i < vertSpaceRects.Length; i++)
			sectionsHeight += vertSpaceRects[i].sizeDelta.y;

		// For sections of 100, 200 and 50 with spacing 10 and padding 20 at top and bottom, the
		// height is 350 + 20 + 40 = 410.
		float newHeight = sectionsHeight + 
			mainPanelLayoutGroup.spacing*(vertSpaceRects.Length - 1) +
			mainPanelLayoutGroup.padding.top + mainPanelLayoutGroup.padding.bottom
		;

		mainPanelRect.sizeDelta = new Vector2(mainPanelRect.sizeDelta.x, newHeight);
	
		// The panel is capped 30 units below the reference height and scrolls beyond that; content
		// that fits turns scrolling off and hides the scrollbar.
		float yMax = UIMenu.Instance.canvasScaler.referenceResolution.y-30f;

		if(mainPanelRect.sizeDelta.y > yMax){
			mainPanelRect.sizeDelta = new Vector2(mainPanelRect.sizeDelta.x, yMax);
		} else {
			scrollRect.verticalScrollbar.gameObject.SetActive(false);
			scrollRect.enabled = false;
		}
	}

	public void BuyAllButtonTapped(){
		Debug.Log("Tapped BuyAll");

		// The dictionary must contain a "BuyAll" key, or the lookup throws.
		IAPManager.Instance.requestedIAPElement = IAPManager.Instance.iapElementsDict["BuyAll"];
		UIMenu.Instance.DisplayIAPParentGate();
	}

	public void RestorePurchasesTapped(){
		Debug.Log("Tapped Restore");
		IAPManager.Instance.StartRestorePurchasesProcess();

        UIMenu.Instance.ResetMainMenuRect();
		fadeTapped();
	}

    public void BreadcrumbTapped(RectTransform breadcrumbRect){
        // The new run increments doCarouselID, which ends the previous run at its next check.
        StartCoroutine(DoCarousel(breadcrumbRect.GetSiblingIndex()));
    }

	public void PopulateWithLocalizedText(){
		title.text = TextLocalization.GetString("BuyAll_Title");
		paragraph.text = TextLocalization.GetString("BuyAll_Paragraph");
		// An empty paragraph string removes the paragraph and its spacer.
		if(string.IsNullOrEmpty(paragraph.text)){
			Destroy(paragraph.gameObject);
			Destroy(paragraphSpacer.gameObject);
		}

		string bullets = TextLocalization.GetString("BuyAll_Bullets");
		// Bullets are split on '#', so "A#B" gives two bullets and an empty string gives one empty
		// bullet. Each clone is inserted at the template's current index, which pushes the
		// template down and keeps the clones in order above it.
		string[] bulletStringArr = bullets.Split('#');

		for(int i = 0; i < bulletStringArr.Length; i++){
			RectTransform rt = Instantiate(bulletPointRect) as RectTransform;
			rt.SetParent(bulletPointRect.parent, false);
			rt.SetSiblingIndex(bulletPointRect.GetSiblingIndex());
			Text t = rt.GetComponentInChildren(typeof(Text)) as Text;
			t.text = bulletStringArr[i];
		}

		Destroy(bulletPointRect.gameObject);

		buyButtonText.text = Utopia.InAppPurchaseFactory.Instance.GetLocalizedPriceForSKU("BuyAll");
		// Falls back to the localized "BuyNow" label when no price is available.
		if(string.IsNullOrEmpty(buyButtonText.text))
			buyButtonText.text = TextLocalization.GetString("BuyNow");
		restoreButtonText.text = TextLocalization.GetString("RestorePurchases");
	}
	
	public void fadeTapped(){
        UIMenu.Instance.ResetMainMenuRect();

		// Unregisters before destroying, so UIMenu holds no reference to the removed dialog.
		UIMenu.Instance.UnregisterDialogue(gameObject);
		Destroy(gameObject);
	}
}
