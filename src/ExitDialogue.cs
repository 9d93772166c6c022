/*
 * Quit confirmation that registers with UIMenu and freezes Time.timeScale while it exists.
 * Destroying it restores time and unregisters it, and yesTapped quits.
 */
using UnityEngine;

[System.Serializable]
public class ExitDialogue:MonoBehaviour{

	public virtual void Start(){
		UIMenu.Instance.RegisterDialogue(gameObject);

		Time.timeScale=0;
	}

	
	public virtual void OnDestroy(){
		Time.timeScale=1;
		UIMenu.Instance.UnregisterDialogue(gameObject);
	}
	
	public virtual void fadeTapped() { Destroy(gameObject); }
	
	
	
	public virtual void yesTapped(){
		
		Application.Quit();
		
	}

}
