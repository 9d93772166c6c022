/*
 * Builds a level-selection panel and slides it in and out. Start adds one toggle per scene after
 * index 0, marks the loaded scene's toggle, and enables the next and previous buttons based on the
 * current index. handleTapped alternates between show and hide, and each of them starts animateTo,
 * which tweens the panel's anchored y and stops when a newer slide begins.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class TempNav : MonoBehaviour 
{
	public GameObject levelTogglePreab;
	public RectTransform scrollContentPanel;
	public ToggleGroup toggleGroup;
	public GameObject fade;
	public Button nextButton, prevButton;

	private bool isOn;
	
	private int slideID;

	public void Start () 
	{
		// Scene 0 is left out, so toggles cover indices 1 through levelCount; e.g. 5 scenes in the
		// build give toggles 1 to 4.
		int levelCount = Application.levelCount-1;
		toggleGroup.allowSwitchOff = true;

		for(int i = 1; i < levelCount+1; i ++)
		{
			GameObject go = Instantiate(levelTogglePreab) as GameObject;
			RectTransform rect = go.GetComponent(typeof(RectTransform)) as RectTransform;
			go.transform.SetParent(scrollContentPanel, false);

			DynamicToggleButton toggleButton = go.GetComponent(typeof(DynamicToggleButton)) as DynamicToggleButton;
			toggleButton.levelIndex = i;

			if(Application.loadedLevel == i)
			{
				Transform t = go.transform.Find("Image");
				t.gameObject.SetActive(true);
			}
		}

		// With 5 scenes, next is enabled below index 4 and previous above index 1.
		nextButton.interactable = Application.loadedLevel < Application.levelCount-1;
		prevButton.interactable = Application.loadedLevel > 1;
	}

	public void loadNextLevel(int i)
	{
		// i is an offset from the loaded scene, so -1 goes back one scene.
		Application.LoadLevel(Application.loadedLevel+i);
	}
	
	public void handleTapped()
	{
		if(!isOn)
		{
			show();
		}
		else
		{
			hide();
		}
	}
	
	public void show()
	{
		isOn = true;
		fade.SetActive(true);
		StartCoroutine(animateTo(0));
	}
	
	public void hide()
	{
		isOn = false;
		fade.SetActive(false);
		StartCoroutine(animateTo(50));
	}
	
	public IEnumerator animateTo(float targetYPos)
	{
		// Each call bumps slideID; an older coroutine sees the mismatch and stops without
		// snapping, so the latest target wins.
		slideID ++;
		int internalID = slideID;
		RectTransform rect = gameObject.GetComponent(typeof(RectTransform)) as RectTransform;
		
		float startPos = rect.anchoredPosition.y;
		float changeInPos = targetYPos-startPos;
		
		float time = 0;
		// 0.01 s per unit of distance; e.g. moving from 0 to 50 takes 0.5 s.
		float duration = Mathf.Abs(changeInPos)*0.01f;
		
		while(time < duration && slideID == internalID)
		{
			Vector2 pos = rect.anchoredPosition;
			pos.y = Tween.QuadOut(time, startPos, changeInPos, duration);
			rect.anchoredPosition = pos;
			
			time += Time.deltaTime;
			
			yield return null;
		}
		
		if(slideID == internalID)
		{
			Vector2 pos = rect.anchoredPosition;
			pos.y = targetYPos;
			rect.anchoredPosition = pos;
		}
	}
}
