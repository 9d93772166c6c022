using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LocalizedText:MonoBehaviour{


	public string key;
	public Text[] texts;

	public virtual void Start () {
		
		// An empty key leaves the texts unchanged.
		if(string.IsNullOrEmpty(key)) return;

		if(this.texts==null ||  this.texts.Length==0){
			Text text=(Text)gameObject.GetComponent(typeof(Text));
			
			if(text!=null) texts=new Text[]{text};
		}
		
		string str=TextLocalization.GetString(this.key);
		
		for(int i=0;!ReferenceEquals(this.texts,null) && i<this.texts.Length;i++)texts[i].text=str;

	}


}
