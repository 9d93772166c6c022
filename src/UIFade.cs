/*
 * On start, fades the renderer's material alpha from startingFade to fadeOpacity over fadeTime,
 * timed with Time.realtimeSinceStartup so Time.timeScale does not affect it. A tap or an Escape
 * key release sends fadeTapped to the parent object.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class UIFade : MonoBehaviour
{
    public float startingFade;
    public float fadeOpacity = 0.75f;
    public float fadeTime = 0.5f;

    public virtual void Start()
    {
        StartCoroutine_Auto(fadeIn());
    }

    public virtual IEnumerator fadeIn()
    {
        float elapsedTime = 0;
        // Elapsed time is recomputed from this stamp each frame, and the first frame uses 0, so
        // the alpha begins at startingFade.
        float initTime = Time.realtimeSinceStartup;
        while (elapsedTime < fadeTime) {
            float alpha = QuadOut(elapsedTime, startingFade, fadeOpacity - startingFade, fadeTime);
            Color previousColor = renderer.material.color;
            previousColor.a = alpha;
            renderer.material.color = previousColor;
            elapsedTime = Time.realtimeSinceStartup - initTime;
            yield return null;
        }
        // The loop stops on time and can fall short of the target, so the final opacity is set
        // exactly.
        Color previousColor2 = renderer.material.color;
        previousColor2.a = fadeOpacity;
        renderer.material.color = previousColor2;
    }

    public virtual void OnFingerUp()
    {
        print("Fade tapped");
        transform.parent.gameObject.SendMessage("fadeTapped");
    }

    public float QuadOut(float time, float startValue, float changeInValue, float duration)
    {
        time /= duration;
        return -changeInValue * time * (time - 2) + startValue;
    }

    public virtual void Update()
    {
        // Escape takes the same path as a tap.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            OnFingerUp();
            print("Escape Released");
        }
    }
}
