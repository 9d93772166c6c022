using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class Demo : MonoBehaviour
{
	/// <summary>
	/// Prints two strings in English, French and a third language, then switches back to English.
	/// </summary>
	public virtual void Start()
	{
		MonoBehaviour.print(TextLocalization.GetString("NoInternet"));
		MonoBehaviour.print(TextLocalization.GetString("BookshelfSwipeUp"));
		GameObject.Find("LocalizationInit").SendMessage("switchLanguage", Languages.fr);
		MonoBehaviour.print(TextLocalization.GetString("NoInternet"));
		MonoBehaviour.print(TextLocalization.GetString("BookshelfSwipeUp"));
		GameObject.Find("LocalizationInit").SendMessage("switchLanguage", Languages.ga);
		MonoBehaviour.print(TextLocalization.GetString("NoInternet"));
		MonoBehaviour.print(TextLocalization.GetString("BookshelfSwipeUp"));
		GameObject.Find("LocalizationInit").SendMessage("switchLanguage", Languages.en);
	}

	public virtual void Main()
	{
	}
}
