/*
 * Fills Text components with the localized string for key once, at Start. When no texts are
 * assigned it falls back to a Text on the same object, and an empty key leaves everything
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LocalizedText:MonoBehaviour{


	public string key;
	public Text[] texts;

	public virtual void Start () {
		
		if(string.IsNullOrEmpty(key)) return;

		if(texts==null ||  texts.Length==0){
			Text text=(Text)gameObject.GetComponent(typeof(Text));
			
			if(text!=null) texts=new Text[]{text};
		}
		
		string str=TextLocalization.GetString(key);
		
		for(int i=0;!ReferenceEquals(texts,null) && i<texts.Length;i++)texts[i].text=str;

	}


}
