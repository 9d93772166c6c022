/*
 * Parents-only gate for the purchase currently requested through IAPManager. It shows that
 * element's icon and localized texts, and its instruction text follows the gate direction. On
 * gatePassed it shows UIMenu's no-connection dialogue if the network is unreachable, otherwise it
 * starts buying the requested element, and then it destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;



[System.Serializable]
public class IAPParentGate:MonoBehaviour{
	
	public Text parentsOnlyText,instructionsText;
	public Image icon;
	
	public GameObject noInternetPrefab;

	public virtual void Start () {
		
		

		icon.sprite=IAPManager.Instance.requestedIAPElement.icon;
		
	
		
		parentsOnlyText.text=TextLocalization.GetString("ParentsOnly");
		
		
		
	}
	
	public virtual void instructionRolled(GateInstructionType instructionType){
		
		
		switch(instructionType){
		case GateInstructionType.Left :	instructionsText.text=TextLocalization.GetString("BookshelfGateSwipeLeft"); break;
		case GateInstructionType.Down :	instructionsText.text=TextLocalization.GetString("BookshelfGateSwipeDown"); break;
		case GateInstructionType.Right :	instructionsText.text=TextLocalization.GetString("BookshelfGateSwipeRight"); break;
		// Up, and any direction not listed, shows the swipe-up text.
		default :	instructionsText.text=TextLocalization.GetString("BookshelfGateSwipeUp"); break;
		}
		
	}
	
	public virtual void gatePassed(){
		
		if(Application.internetReachability==NetworkReachability.NotReachable) UIMenu.Instance.DisplayNoConnectionDialogue();
		else IAPManager.Instance.StartBuyProcess(IAPManager.Instance.requestedIAPElement);
		
		
		Destroy(gameObject);
	}
	
	public virtual void sendGatePassedEvent(){
	}

	
	
	
}
