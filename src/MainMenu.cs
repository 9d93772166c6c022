/*
 * While enabled, it freezes game time and registers its GameObject as a dialogue with UIMenu.
 * Disabling it undoes both, and fadeTapped disables it.
 */
using UnityEngine;

[System.Serializable]
public class MainMenu : MonoBehaviour
{
	public virtual void  Start()
	{
	}
	
	public virtual void  OnEnable()
	{
		Time.timeScale = 0;
		
		UIMenu.Instance.RegisterDialogue(gameObject);
		
	}
	
	public virtual void  OnDisable()
	{
		Time.timeScale = 1;
		
		UIMenu.Instance.UnregisterDialogue(gameObject);
		
		
	}
	
	public virtual void  fadeTapped()
	{
		gameObject.SetActive(false);
	}
}
