/*
 * Shows a parents-only gate for one shelf product. Start builds a masked copy of the icon material
 * from the product's icon and a mask texture, and fills in the heading text. The instruction text
 * follows the direction passed to instructionRolled. When gatePassed is called, the product URL is
 * opened if the device has any network reachability; otherwise a no-connection dialogue is spawned
 * beside the gate. Either way the gate then destroys itself, and OnDestroy frees its material
 * copy.
 */
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class BookShelfParentGate:MonoBehaviour{
	

	public Product product;
	public Text parentsOnly,instructions;
	public RawImage icon;
	public Material iconMaterial;	
	public GameObject noInternetPrefab;
	private Material iconMaterialInstantiated;





	public virtual void Start () {
		string path="icon_mask";
		
		// The mask is loaded from Resources. If it or the product icon is missing, the icon's
		// parent holder is removed entirely.
		Texture2D alphaMask=(Texture2D)Resources.Load("BookShelf/BookShelfAssets/"+path, typeof(Texture2D));
		
		if(alphaMask!=null && product.iconImage!=null){
			// A copy is made so that setting the texture and mask leaves the shared material asset
			// unchanged; OnDestroy destroys this copy.
			iconMaterialInstantiated = Instantiate(iconMaterial) as Material;
			iconMaterialInstantiated.mainTexture=product.iconImage;
			iconMaterialInstantiated.SetTexture("_Mask",alphaMask);

			icon.material=iconMaterialInstantiated;
		}
		else Destroy(icon.transform.parent.gameObject);


		parentsOnly.text=TextLocalization.GetString("ParentsOnly");
		
	}

	public virtual void OnDestroy(){
		Destroy(iconMaterialInstantiated);
	}

	public virtual void instructionRolled(GateInstructionType instructionType){
	

		switch(instructionType){
			case GateInstructionType.Left :	instructions.text=TextLocalization.GetString("BookshelfGateSwipeLeft"); break;
			case GateInstructionType.Down :	instructions.text=TextLocalization.GetString("BookshelfGateSwipeDown"); break;
			case GateInstructionType.Right :	instructions.text=TextLocalization.GetString("BookshelfGateSwipeRight"); break;
			// Up, and any value other than Left, Down or Right, shows the swipe-up text.
			default :	instructions.text=TextLocalization.GetString("BookshelfGateSwipeUp"); break;
		}

	}

	public virtual void gatePassed(){
			
		if(Application.internetReachability==NetworkReachability.NotReachable) displayNoConnectionDialogue();
		else sendGatePassedEvent();
		

		Destroy(gameObject);
	}

	public virtual void sendGatePassedEvent(){
		Application.OpenURL(product.url);
	}

	public virtual void displayNoConnectionDialogue(){
		GameObject dialogue=Instantiate(noInternetPrefab) as GameObject;
		// The dialogue is parented to the gate's own parent, with worldPositionStays false, so it
		// lands in the same UI container as the gate.
		dialogue.transform.SetParent(transform.parent,false);
		dialogue.transform.localScale=Vector3.one;

		Destroy(gameObject);
	}









}
