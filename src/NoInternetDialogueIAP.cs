/*
 * Shows a fixed Japanese no-connection message in a TextMesh. Tapping either the fade or the blue
 * background destroys the parent object, taking this dialogue with it.
 */
using UnityEngine;

[System.Serializable]
public class NoInternetDialogueIAP:MonoBehaviour{
	
	
	public TextMesh noInternetMessageTextGO;






#region MonoBehaviour function
	
	public virtual void Start () {
		
		noInternetMessageTextGO.text="インターネットに せつぞくできません。\nあとで もういちど おためしください。";
		
	}
	
#endregion	
	
#region MonoBehaviour functions	
	
	
	public virtual void fadeTapped() { Destroy(transform.parent.gameObject); }
	public virtual void blueBGTapped() { Destroy(transform.parent.gameObject); }
	
	
#endregion
	
	
	
	
	
}
