/*
 * While input is enabled, each Fire1 press finds the objects tagged "Button" whose GUITexture
 * contains the mouse position and sends OnFingerUpAsButton to one of them. enableInput switches
 * this on or off and can be reached by SendMessage.
 */
using UnityEngine;

[System.Serializable]
public class DummyInputController : MonoBehaviour {
	private GameObject tappedButton;
	private bool readInput=true;


#region MonoBehaviour function

	public virtual void enableInput(	bool b){
		readInput=b;
	}

	public virtual GameObject tappedOnButton(	string tag){
		
		
		GameObject keyPressed=null;
		
		GameObject[]	keyButtons=GameObject.FindGameObjectsWithTag(tag);

		
		Vector2 pos=Input.mousePosition;
		
		foreach(GameObject testKey in keyButtons){
			
			if(testKey.guiTexture.HitTest(pos)){

				if(keyPressed!=null){

					// Among overlapping hits, a larger z position wins, and on a tie the first one
					// found is kept.
					if(testKey.transform.position.z>keyPressed.transform.position.z) keyPressed=testKey;

				}
				else keyPressed=testKey;

			}

		}
		return keyPressed;
	}
#endregion	
	
#region MonoBehaviour function

	public virtual void Start () {
	}

	public virtual void Update() {
		if(readInput && Input.GetButtonDown("Fire1")){

			tappedButton=tappedOnButton("Button");
		

			if(tappedButton!=null)
				tappedButton.SendMessage("OnFingerUpAsButton");



		}
		
	}
	#endregion
}
