/*
 * Closes this purchase-failed dialog by destroying its object when Escape is released.
 */
using UnityEngine;

[System.Serializable]
public class PurchaseFailed : MonoBehaviour {
	
	public virtual void Update (){
		if(Input.GetKeyUp(KeyCode.Escape)){
			print ("Escape Released");
			fadeTapped ();
	    }
	}

	public virtual void fadeTapped (){
		Destroy(gameObject);
	}

}
