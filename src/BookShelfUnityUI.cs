/*
 * Builds and shows a horizontally scrolling shelf of products. Start takes the product list from a
 * BookShelfContent object when one exists, lays out one item per product, slides the shelf up from
 * below and registers it with UIMenu as a dialogue. layOut picks an asset tier from the screen
 * height, scales sizes, spacing and padding by one factor, and gives each item its own masked
 * material and a tick or strap overlay. Clicking an item opens a parent gate for that product, and
 * the edge shadows follow the scroll position.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class BookShelfUnityUI:MonoBehaviour{

	public Product[] products;
	public GameObject bookShelfItemPrefab;
	/// <summary>
	/// The asset tier is 0.5, 1 or 2, set by layOut from the screen height; it selects which
	/// resolution of shelf assets is loaded.
	/// </summary>
	float screenScale=0.5f;
	private Transform canvas;
	private CanvasScaler canvasScaler;
	public Transform contentPanel;
	public RectTransform bookShelfPanel;//book shelf container
	public Material alphaMaskMaterial;
	public GameObject parentGatePrefab;
	public ScrollRect scrollRect;
	public Image leftEdgeShadow,rightEdgeShadow;
	/// <summary>
	/// This is static, so the scroll position saved in OnDestroy is restored by the next shelf's
	/// layOut.
	/// </summary>
	public static float lastScrollPosition;


	public virtual void Start () {

		Canvas myCanvas =(Canvas)FindObjectOfType(typeof(Canvas));

		canvas=myCanvas.transform;
		canvasScaler= (CanvasScaler)FindObjectOfType(typeof(CanvasScaler));

		//copy all the products from BookShelfContent
		BookShelfContent bookShelfContent= (BookShelfContent)FindObjectOfType(typeof(BookShelfContent));

		// Without a BookShelfContent in the scene, the products array assigned on this component
		// is used.
		if(bookShelfContent!=null) products=bookShelfContent.products;

		layOut();

		StartCoroutine(animateIn());

		UIMenu.Instance.RegisterDialogue(gameObject);

	}

	public virtual void Update(){
		Color leftShadowColor=leftEdgeShadow.color;

		// Each shadow's alpha comes from Tween.Linear applied to the normalized scroll position;
		// the right shadow uses 1 minus that position, so the two mirror each other.
		leftShadowColor.a=Tween.Linear(scrollRect.horizontalNormalizedPosition,0f,1f,0.1f);

		leftEdgeShadow.color=leftShadowColor;

		Color rightShadowColor=rightEdgeShadow.color;

		rightShadowColor.a=Tween.Linear(1-scrollRect.horizontalNormalizedPosition,0f,1f,0.1f);

		rightEdgeShadow.color=rightShadowColor;
	}

	public virtual void OnDestroy(){
		// The scroll position is saved before destruction so that a reopened shelf returns to the
		// same place.
		lastScrollPosition=scrollRect.horizontalNormalizedPosition;
		// The per-item material copies made in layOut go with the shelf.
		foreach(BookShelfItem item in contentPanel.GetComponentsInChildren(typeof(BookShelfItem))) Destroy(((RawImage)item.mainPicture.GetComponent(typeof(RawImage))).material);
	}


	public virtual void fadeTapped(){
		// The shelf removes itself from UIMenu's dialogue registry before it is destroyed.
		UIMenu.Instance.UnregisterDialogue(gameObject);
		Destroy(gameObject);
	}


	public virtual void layOut(){
		screenScale=0.5f;
		
		// For example, a height of 768 gives 1 and a height of 1200 gives 2, while 400 or below
		// keeps 0.5.
		if(Screen.height>400) screenScale=1f;
		if(Screen.height>1000) screenScale=2f;
		
		// factor turns design pixel sizes into canvas units. With a reference height of 768 on a
		// 1536-pixel screen, the tier is 2, so factor is (768/1536)*2 = 1.
		float factor=((canvasScaler.referenceResolution.y/Screen.height)*screenScale);
		

		Vector2 sizeHalf=new Vector2();
		Vector2 sizeFull=new Vector2();

		

		Sprite bookShelfBackground=null;
		
		Texture2D bookClipMask=null;
		Texture2D brickClipMask=null;
		Texture2D selectTickTexture=null;


		
		HorizontalLayoutGroup bookShelfContentPanelLayoutGroup=(HorizontalLayoutGroup)contentPanel.gameObject.GetComponent(typeof(HorizontalLayoutGroup));


		// The shelf height is 256 design pixels scaled by factor; the width is zeroed further
		// down.
		float bookShelfPanelNewHeight=(256*factor);

		Vector2 bookShelfSize=bookShelfPanel.sizeDelta;

		bookShelfSize.y=bookShelfPanelNewHeight;

		bookShelfPanel.sizeDelta= bookShelfSize;


		
		
		// Items whose panelType is "Book" get the half size, and every other item gets the full
		// size.
		sizeHalf=new Vector2(160,180)*factor; 
		sizeFull=new Vector2(328,180)*factor;
		
		// Spacing and padding are multiplied in place on the layout group rather than from stored
		// originals.
		bookShelfContentPanelLayoutGroup.spacing*=(factor);

		bookShelfContentPanelLayoutGroup.padding.left=(int)(bookShelfContentPanelLayoutGroup.padding.left*factor);
		bookShelfContentPanelLayoutGroup.padding.right=(int)(bookShelfContentPanelLayoutGroup.padding.right*factor);

		bookShelfPanel.anchoredPosition=Vector2.zero;

		float bookShelfPanelWidth=0;
		Vector2 newWidth=bookShelfPanel.sizeDelta;

		newWidth.x=bookShelfPanelWidth;

		bookShelfPanel.sizeDelta=newWidth;



		// Tier 1 loads the @2x assets, tier 2 loads @4x, and 0.5 loads the unsuffixed ones.
		if(screenScale==1){ //for standard resolution
			bookShelfBackground=(Sprite)Resources.Load("BookShelf/BookShelfAssets/shelfSprite@2x", typeof(Sprite));
			
			//clip mask jaye assign karo
			bookClipMask=(Texture2D)Resources.Load("BookShelf/BookShelfAssets/bookmask@2x", typeof(Texture2D));
			
			brickClipMask=(Texture2D)Resources.Load("BookShelf/BookShelfAssets/brickmask@2x", typeof(Texture2D));
			
			
			
			selectTickTexture=(Texture2D)Resources.Load("BookShelf/BookShelfAssets/tick@2x", typeof(Texture2D));

		}
		else if(screenScale==2){// for high resolution
			bookShelfBackground=(Sprite)Resources.Load("BookShelf/BookShelfAssets/shelfSprite@4x", typeof(Sprite));
			
			//clip mask jaye assign karo
			bookClipMask=(Texture2D)Resources.Load("BookShelf/BookShelfAssets/bookmask@4x", typeof(Texture2D));
			
			brickClipMask=(Texture2D)Resources.Load("BookShelf/BookShelfAssets/brickmask@4x", typeof(Texture2D));
			
			
			
			selectTickTexture=(Texture2D)Resources.Load("BookShelf/BookShelfAssets/tick@4x", typeof(Texture2D));
		}
		else{//for low resolution
			
			bookShelfBackground=(Sprite)Resources.Load("BookShelf/BookShelfAssets/shelfSprite", typeof(Sprite));
			
			//clip mask jaye assign karo
			bookClipMask=(Texture2D)Resources.Load("BookShelf/BookShelfAssets/bookmask", typeof(Texture2D));
			
			brickClipMask=(Texture2D)Resources.Load("BookShelf/BookShelfAssets/brickmask", typeof(Texture2D));
			
			
			
			selectTickTexture=(Texture2D)Resources.Load("BookShelf/BookShelfAssets/tick", typeof(Texture2D));
			
			

		}
		
		Image bookShelfBackgroundImage=(Image)bookShelfPanel.GetComponent(typeof(Image));
		
		bookShelfBackgroundImage.sprite=bookShelfBackground;
		
		






		// Each product gets one item, whose minimum size, mask and overlay depend on that product.
		for(int j=0;j<products.Length;j++){

			GameObject bookShelfItem=Instantiate(bookShelfItemPrefab) as GameObject; 
			
			bookShelfItem.transform.SetParent(contentPanel);
			bookShelfItem.transform.localScale=Vector3.one;
			
			LayoutElement bookShelfItemLayoutElement=(LayoutElement)bookShelfItem.GetComponent(typeof(LayoutElement));
			

			
			// Each item gets its own material copy so that the mask and cover texture can differ
			// per item; OnDestroy destroys these copies.
			Material bookMask=Instantiate(alphaMaskMaterial) as Material;


			if(products[j].panelType=="Book"){

				bookShelfItemLayoutElement.minWidth=sizeHalf.x;
				bookShelfItemLayoutElement.minHeight=sizeHalf.y;

				bookMask.SetTexture("_Mask",bookClipMask);
			}
			else{

				bookShelfItemLayoutElement.minWidth=sizeFull.x;
				bookShelfItemLayoutElement.minHeight=sizeFull.y;
				
				bookMask.SetTexture("_Mask",brickClipMask);				
			}



			bookMask.mainTexture=products[j].coverImage;

			BookShelfItem bookShelfItemScript=(BookShelfItem)bookShelfItem.GetComponent(typeof(BookShelfItem));
			
			// The index is the product's position in products, which is what bookShelfItemClicked
			// and displayParentGate take.
			bookShelfItemScript.productIndex=j;
			bookShelfItemScript.bookShelf=gameObject;

			RawImage myImage=(RawImage)bookShelfItemScript.mainPicture.GetComponent(typeof(RawImage));
			
			myImage.material=bookMask;

			RawImage tickImage=(RawImage)bookShelfItemScript.tick.GetComponent(typeof(RawImage));

			RawImage strapImage=(RawImage)bookShelfItemScript.strap.GetComponent(typeof(RawImage));



			// Installed products get the tick. Otherwise, a non-empty strapImageName loads a strap
			// texture from Resources. The chosen overlay's position and size are scaled by factor
			// like the rest of the layout.
			if(products[j].isInstalledOnDevice){
				
				tickImage.texture=selectTickTexture;
				RectTransform rt=(RectTransform)bookShelfItemScript.tick.GetComponent(typeof(RectTransform));
				rt.anchoredPosition*=factor;
				rt.sizeDelta*=factor;

			}
			else if(products[j].strapImageName!=string.Empty){
				
				strapImage.texture=(Texture2D)Resources.Load("BookShelf/BookShelfAssets/"+products[j].strapImageName, typeof(Texture2D));
				RectTransform rt=(RectTransform)bookShelfItemScript.strap.GetComponent(typeof(RectTransform));
				rt.anchoredPosition*=factor;
				rt.sizeDelta*=factor;

			}


			// Overlays still without a texture are destroyed.
			if(tickImage.texture==null) Destroy(bookShelfItemScript.tick);

			if(strapImage.texture==null) Destroy(bookShelfItemScript.strap);
			
		}

		// This restores the position saved by the last shelf's OnDestroy. On the first open the
		// value is 0, which is the left end.
		scrollRect.horizontalNormalizedPosition=lastScrollPosition;
	}


	public virtual void bookShelfItemClicked(int productIndex){
		
		
		print("Clicked: "+products[productIndex].name);
		
		
		displayParentGate(productIndex);
		
	}

	/// <summary>
	/// The gate is parented to the canvas found in Start. It receives its product right after
	/// Instantiate, before its own Start reads product.iconImage.
	/// </summary>
	public virtual void displayParentGate(int productIndex){

		//show the parent gate
		GameObject parentGateInstance=Instantiate(parentGatePrefab) as GameObject;
		
		parentGateInstance.transform.SetParent(canvas,false);
		parentGateInstance.transform.localScale=Vector3.one;

		BookShelfParentGate bookShelfParentGate=(BookShelfParentGate)parentGateInstance.GetComponent(typeof(BookShelfParentGate));

		bookShelfParentGate.product=products[productIndex];
	}





	/// <summary>
	/// Slides the shelf from one panel height below up to y = 0 over 0.5 s of real time, so the
	/// animation still plays when Time.timeScale is 0.
	/// </summary>
	public virtual IEnumerator animateIn(){
		//Animate In from Bottom
		float startValue=-bookShelfPanel.sizeDelta.y;
		float time=0;
		
		float initTime=Time.realtimeSinceStartup;
		float duration=0.5f;
		
		while(time<duration){
			
			// The QuadOut arguments are the elapsed time, the start value, the total change (back
			// to 0) and the duration.
			float y=Tween.QuadOut(time,startValue, -startValue,duration);
			
			//Store the default anchoredPosition
			Vector2 temp=bookShelfPanel.anchoredPosition;
			
			temp.y=y;
			bookShelfPanel.anchoredPosition=temp;
			

			
			time=Time.realtimeSinceStartup-initTime;
			
			yield return null;
		}
		
		//Failsafe if at the end of the loop it has not reached the end value
		Vector2 tempOrigFinal=bookShelfPanel.anchoredPosition;//Store the default anchoredPosition
		
		// The last frame can stop short of the full duration, so y is set to its rest value
		// explicitly.
		tempOrigFinal.y=0f;
		
		bookShelfPanel.anchoredPosition=tempOrigFinal;
	}





	
	
}
