/*
 * Dialogue that is registered with UIMenu while it is active and unregistered when disabled.
 * fadeTapped only hides it, so re-enabling it registers it again.
 */
using UnityEngine;

[System.Serializable]
public class MuteMsg:MonoBehaviour{
	public virtual void Start () {
	
	}


	public virtual void OnEnable(){

		UIMenu.Instance.RegisterDialogue(gameObject);
	}
	
	public virtual void OnDisable(){
		UIMenu.Instance.UnregisterDialogue(gameObject);

	}
	
	
	public virtual void fadeTapped() { 
		
		gameObject.SetActive(false);
	}



}
