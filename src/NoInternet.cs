/*
 * No-connection message that pops its panel in by scaling and registers with UIMenu. When
 * messWithInput is set, Start also pauses time and sends enableInput(false) to the main camera,
 * and OnDestroy undoes both. fadeTapped unregisters and destroys it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class NoInternet:MonoBehaviour{
	
	public Transform panel;
	
	public Text noInternetMessageText;

	public bool messWithInput;








#region MonoBehaviour function
	
	public virtual void Start () {
		
		if(messWithInput){
			
			Camera.main.SendMessage("enableInput",false);
			
			Time.timeScale=0;
		}
		

		noInternetMessageText.text=TextLocalization.GetString("NoInternet");


		StartCoroutine(animateIn());
		
		UIMenu.Instance.RegisterDialogue(gameObject);
		
	}
	

	
	public virtual void OnDestroy(){

		
		if(messWithInput){
			Time.timeScale=1;
			Camera.main.SendMessage("enableInput",true);
		}
		
	}
	
#endregion	
	
#region MonoBehaviour functions	
	/// <summary>
	/// Scales the panel from 0.75 to 1 over 0.3 s of real time, so the animation runs even while
	/// Start has set timeScale to 0; the last line snaps the scale to exactly 1.
	/// </summary>
	public virtual IEnumerator animateIn(){
		
		float time=0;
		
		float initTime=Time.realtimeSinceStartup;
		
		Vector3 startScale=Vector3.one*0.75f;
		
		Vector3 changeInScale=Vector3.one-startScale;
		float duration=0.3f;
		
		while(time<duration){
			
			panel.localScale=Tween.BackOut(time,startScale,changeInScale,duration);
			time=Time.realtimeSinceStartup-initTime;
			
			yield return null;
		}
		
		
		
		panel.localScale=Vector3.one;
		
		
		
		
	}
	
	public virtual void fadeTapped() {
		
		UIMenu.Instance.UnregisterDialogue(gameObject);
		
		Destroy(gameObject);

	}
#endregion
	
	
}
