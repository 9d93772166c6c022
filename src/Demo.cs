/*
 * Prints the same two localized strings under en, fr and ga, then sets en again. If
 * LocalizationInit carries LocalizationScript, SendMessage runs its switchLanguage at once, so the
 * table reloads before the next prints.
 */
using System;
using UnityEngine;

[Serializable]
public class Demo : MonoBehaviour
{
	public virtual void Start()
	{
		print(TextLocalization.GetString("NoInternet"));
		print(TextLocalization.GetString("BookshelfSwipeUp"));
		GameObject.Find("LocalizationInit").SendMessage("switchLanguage", Languages.fr);
		print(TextLocalization.GetString("NoInternet"));
		print(TextLocalization.GetString("BookshelfSwipeUp"));
		GameObject.Find("LocalizationInit").SendMessage("switchLanguage", Languages.ga);
		print(TextLocalization.GetString("NoInternet"));
		print(TextLocalization.GetString("BookshelfSwipeUp"));
		GameObject.Find("LocalizationInit").SendMessage("switchLanguage", Languages.en);
	}
}
