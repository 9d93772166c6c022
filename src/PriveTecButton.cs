/*
 * Shows a square corner button that opens a bookshelf, with a pulsing glow, a localized label and
 * a dark copy of the label as its shadow. Awake hides the button, glow and label by zeroing their
 * alpha, and Start sets the label text and then lays everything out from the screen size.
 * activateButton fades the button in and starts the endless glow pulse, which it scales through
 * glowTweenValue. bounce lifts and drops the button again and again until bounceID changes, and it
 * needs the shadow that adjustPosAndScale creates. A tap raises bounceID, which stops any running
 * bounce, and then spawns the bookshelf.
 */
using UnityEngine;
using System.Collections;
using System;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class PriveTecButton : MonoBehaviour
{
    /// <summary>
    /// Button height as a fraction of screen height; the width is set equal to it, e.g. 768 * 0.17
    /// = 130.56 px square.
    /// </summary>
    public float size=  0.17f;
    public GameObject bookShelfPrefab;
    private int screenScale = 1;
    /// <summary>
    /// Glow side as a multiple of the button width, centred on the button; with 2 and a 130.56 px
    /// button the glow is 261.12 px, shifted 65.28 px left and down.
    /// </summary>
    public float glowSize = 2;
    public GUITexture glowGuiTexture;
    public GUIText moreFromGuiText;
    /// <summary>
    /// Scales both the label font size and how far the shadow drops below the label.
    /// </summary>
    public float moreFromTextSize = 1;
    /// <summary>
    /// Clone of the label made in adjustPosAndScale; it stays null until Start has run.
    /// </summary>
    private GameObject moreFromGuiTextShadow;
    /// <summary>
    /// Generation counter: a bounce run keeps the value it started with and stops once the counter
    /// differs, so incrementing it cancels the run.
    /// </summary>
    private int bounceID;

    [HideInInspector]
    public bool bouncing;
    /// <summary>
    /// Ramps from 0 to 1 in activateButton and multiplies the glow alpha, so the pulse fades in
    /// with the button.
    /// </summary>
    private float glowTweenValue;

    /// <summary>
    /// Zeroing alpha keeps the button, glow and label invisible until activateButton; the shadow
    /// does not exist yet and is created fully transparent later.
    /// </summary>
    public virtual void Awake()
    {
        Color previousColor1;
        Color previousColor2;
        Color previousColor3;
        previousColor1 = glowGuiTexture.color;
        previousColor1.a = 0;
        glowGuiTexture.color = previousColor1;
        previousColor2 = guiTexture.color;
        previousColor2.a = 0;
        guiTexture.color = previousColor2;
        previousColor3 = moreFromGuiText.color;
        previousColor3.a = 0;
        moreFromGuiText.color = previousColor3;
    }

    public virtual void Start()
    {
        // Text is set before adjustPosAndScale clones the label, so the shadow copy shows the same
        // text.
        moreFromGuiText.text = TextLocalization.GetString("MoreFrom");
        adjustPosAndScale();
    }

    /// <summary>
    /// Raising the counter ends any bounce after its current frame, and that bounce then puts the
    /// button back at y 10.
    /// </summary>
    public virtual void OnFingerUpAsButton()
    {
        bounceID++;
        Instantiate(bookShelfPrefab);
        PlayerPrefs.SetInt("UserLookedAtLatestBookshelf", 1);
    }

    /// <summary>
    /// Does nothing if a bounce is already running. Each cycle is a fast rise, a bouncing fall, a
    /// snap to rest and a 0.2 s pause, and cycles repeat until bounceID changes.
    /// </summary>
    public virtual IEnumerator bounce()
    {
        int currentBounceID;
        float elapsedTime;
        float startValue1;
        float differenceInValue1;
        float totalTime1;
        if (!bouncing) {
            bounceID++;
            currentBounceID = bounceID;
            bouncing = true;
            // Offsets of the glow, label and shadow from the button are captured once, so each
            // frame places them at the button's new y minus these offsets and the layout moves as
            // one piece.
            float glowY = guiTexture.pixelInset.y - glowGuiTexture.pixelInset.y;
            float textY = guiTexture.pixelInset.y - moreFromGuiText.pixelOffset.y;
            float shdwY = guiTexture.pixelInset.y - moreFromGuiTextShadow.guiText.pixelOffset.y;
            while (bounceID == currentBounceID) {
                // Starting at one frame's deltaTime instead of 0 makes the first frame already
                // move upward.
                elapsedTime = Time.deltaTime;
                totalTime1 = 0.3f;
                startValue1 = 10;
                // Rise from y 10 by 6.7% of screen height in 0.3 s; on a 768 px screen the top is
                // about 10 + 51.5 = 61.5.
                differenceInValue1 = Screen.height * 0.067f;
                while (elapsedTime < totalTime1 && bounceID == currentBounceID) {
                    float mainY = CubicOut(elapsedTime, startValue1, differenceInValue1, totalTime1);
                    Rect previousPixelInset = guiTexture.pixelInset;
                    previousPixelInset.y = mainY;
                    guiTexture.pixelInset = previousPixelInset;
                    Rect previousPixelInset2 = glowGuiTexture.pixelInset;
                    previousPixelInset2.y = guiTexture.pixelInset.y - glowY;
                    glowGuiTexture.pixelInset = previousPixelInset2;
                    Vector2 previousPixelOffset = moreFromGuiText.pixelOffset;
                    previousPixelOffset.y = guiTexture.pixelInset.y - textY;
                    moreFromGuiText.pixelOffset = previousPixelOffset;
                    Vector2 previousPixelOffset2 = moreFromGuiTextShadow.guiText.pixelOffset;
                    previousPixelOffset2.y = guiTexture.pixelInset.y - shdwY;
                    moreFromGuiTextShadow.guiText.pixelOffset = previousPixelOffset2;
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
                elapsedTime = 0;
                float totalTime2;
                float startValue2;
                float differenceInValue2;
                totalTime2 = 1.1f;
                // The fall starts wherever the rise stopped, which may be short of the peak, and
                // the change of 10 minus the start lands it at y 10.
                startValue2 = guiTexture.pixelInset.y;
                differenceInValue2 = 10 - startValue2;
                while (elapsedTime < totalTime2 && bounceID == currentBounceID) {
                    float mainY2 = BounceOut(elapsedTime, startValue2, differenceInValue2, totalTime2);
                    Rect previousPixelInset3 = guiTexture.pixelInset;
                    previousPixelInset3.y = mainY2;
                    guiTexture.pixelInset = previousPixelInset3;
                    Rect previousPixelInset4 = glowGuiTexture.pixelInset;
                    previousPixelInset4.y = guiTexture.pixelInset.y - glowY;
                    glowGuiTexture.pixelInset = previousPixelInset4;
                    Vector2 previousPixelOffset3 = moreFromGuiText.pixelOffset;
                    previousPixelOffset3.y = guiTexture.pixelInset.y - textY;
                    moreFromGuiText.pixelOffset = previousPixelOffset3;
                    Vector2 previousPixelOffset4 = moreFromGuiTextShadow.guiText.pixelOffset;
                    previousPixelOffset4.y = guiTexture.pixelInset.y - shdwY;
                    moreFromGuiTextShadow.guiText.pixelOffset = previousPixelOffset4;
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
                // The fall loop exits on elapsed time and can stop before the exact end value, so
                // everything is snapped to rest here.
                Rect previousPixelInset5 = guiTexture.pixelInset;
                previousPixelInset5.y = 10;
                guiTexture.pixelInset = previousPixelInset5;
                Rect previousPixelInset6 = glowGuiTexture.pixelInset;
                previousPixelInset6.y = guiTexture.pixelInset.y - glowY;
                glowGuiTexture.pixelInset = previousPixelInset6;
                Vector2 previousPixelOffset5 = moreFromGuiText.pixelOffset;
                previousPixelOffset5.y = guiTexture.pixelInset.y - textY;
                moreFromGuiText.pixelOffset = previousPixelOffset5;
                Vector2 previousPixelOffset6 = moreFromGuiTextShadow.guiText.pixelOffset;
                previousPixelOffset6.y = guiTexture.pixelInset.y - shdwY;
                moreFromGuiTextShadow.guiText.pixelOffset = previousPixelOffset6;
                // Cancellation during this pause is noticed only after the pause ends.
                yield return new WaitForSeconds(0.2f);
            }
            // After cancellation, everything returns to rest and bouncing is cleared so a later
            // call can bounce again.
            Rect previousPixelInset7 = guiTexture.pixelInset;
            previousPixelInset7.y = 10;
            guiTexture.pixelInset = previousPixelInset7;
            Rect previousPixelInset8 = glowGuiTexture.pixelInset;
            previousPixelInset8.y = guiTexture.pixelInset.y - glowY;
            glowGuiTexture.pixelInset = previousPixelInset8;
            Vector2 previousPixelOffset7 = moreFromGuiText.pixelOffset;
            previousPixelOffset7.y = guiTexture.pixelInset.y - textY;
            moreFromGuiText.pixelOffset = previousPixelOffset7;
            Vector2 previousPixelOffset8 = moreFromGuiTextShadow.guiText.pixelOffset;
            previousPixelOffset8.y = guiTexture.pixelInset.y - shdwY;
            moreFromGuiTextShadow.guiText.pixelOffset = previousPixelOffset8;
            bouncing = false;
            yield return null;
        }
    }

    /// <summary>
    /// Tags the object "Button", shows the label fully and the shadow at 30% alpha, then over 1 s
    /// eases glowTweenValue from 0 to 1 and the button alpha from 0 to 0.5.
    /// </summary>
    public virtual IEnumerator activateButton()
    {
        float elapsedTime;
        float startValue;
        float differenceInValue;
        float totalTime;
        gameObject.tag = "Button";
        elapsedTime = 0;
        startValue = 0;
        differenceInValue = 0.5f;
        totalTime = 1;
        StartCoroutine_Auto(glow());
        Color previousColor = moreFromGuiText.color;
        previousColor.a = 1;
        moreFromGuiText.color = previousColor;
        if (moreFromGuiTextShadow != null) {
            Color previousColor2 = moreFromGuiTextShadow.guiText.color;
            previousColor2.a = 0.3f;
            moreFromGuiTextShadow.guiText.color = previousColor2;
        }
        while (elapsedTime < totalTime) {
            glowTweenValue = QuadOut(elapsedTime, 0, 1, totalTime);
            float alpha3 = QuadOut(elapsedTime, startValue, differenceInValue, totalTime);
            Color previousColor3 = guiTexture.color;
            previousColor3.a = alpha3;
            guiTexture.color = previousColor3;
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // The loop ends on elapsed time, which can stop short of the targets, so the final values
        // are set exactly.
        glowTweenValue = 1;
        Color previousColor4 = guiTexture.color;
        previousColor4.a = 0.5f;
        guiTexture.color = previousColor4;
    }

    /// <summary>
    /// Runs forever, setting alpha = (0.3 + 0.2 * sin(2t)) * clamp(t, 0, 1) * glowTweenValue. Once
    /// fully ramped it swings between 0.1 and 0.5 about every 3.14 s; at t = 0.5 with
    /// glowTweenValue 1 it is (0.3 + 0.2 * 0.841) * 0.5 ≈ 0.234.
    /// </summary>
    public virtual IEnumerator glow()
    {
        float elapsedTime;
        float alpha;
        elapsedTime = 0;
        while (true) {
            alpha = (0.3f + (0.2f * Mathf.Sin(elapsedTime * 2))) * Mathf.Clamp(elapsedTime, 0, 1) * glowTweenValue;
            Color previousColor = glowGuiTexture.color;
            previousColor.a = alpha;
            glowGuiTexture.color = previousColor;
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Places a square button at the bottom right with a 10 px margin (x = Screen.width - width -
    /// 10, y = 10), then the glow, the label and the shadow relative to it.
    /// </summary>
    public virtual void adjustPosAndScale()
    {
        float originalWidth;
        Color previousColor = glowGuiTexture.color;
        float height;
        Rect previousPixelInset;
        float width;
        Rect previousPixelInset2;
        float posX;
        Rect previousPixelInset3;
        Rect previousPixelInset4;
        float glowWid;
        Rect previousPixelInset5;
        float glowHgt;
        Rect previousPixelInset6;
        float glowPosX;
        Rect previousPixelInset7;
        float glowPosY;
        Rect previousPixelInset8;
        float shadowPosZ;
        Vector3 previousLocalPosition;
        float posYTextShadow;
        Vector2 previousPixelOffset;
        previousColor.a = 0;
        glowGuiTexture.color = previousColor;
        height = Screen.height * size;
        previousPixelInset = guiTexture.pixelInset;
        previousPixelInset.height = height;
        guiTexture.pixelInset = previousPixelInset;
        width = guiTexture.pixelInset.height;
        previousPixelInset2 = guiTexture.pixelInset;
        previousPixelInset2.width = width;
        guiTexture.pixelInset = previousPixelInset2;
        posX = Screen.width - guiTexture.pixelInset.width - 10;
        previousPixelInset3 = guiTexture.pixelInset;
        previousPixelInset3.x = posX;
        guiTexture.pixelInset = previousPixelInset3;
        previousPixelInset4 = guiTexture.pixelInset;
        previousPixelInset4.y = 10;
        guiTexture.pixelInset = previousPixelInset4;
        // The glow copies the button rectangle first, then grows around its centre by half the
        // extra size on each side.
        glowGuiTexture.pixelInset = guiTexture.pixelInset;
        originalWidth = guiTexture.pixelInset.width;
        glowWid = glowSize * originalWidth;
        previousPixelInset5 = glowGuiTexture.pixelInset;
        previousPixelInset5.width = glowWid;
        glowGuiTexture.pixelInset = previousPixelInset5;
        glowHgt = glowSize * originalWidth;
        previousPixelInset6 = glowGuiTexture.pixelInset;
        previousPixelInset6.height = glowHgt;
        glowGuiTexture.pixelInset = previousPixelInset6;
        glowPosX = guiTexture.pixelInset.x - (glowSize * originalWidth - originalWidth) * 0.5f;
        previousPixelInset7 = glowGuiTexture.pixelInset;
        previousPixelInset7.x = glowPosX;
        glowGuiTexture.pixelInset = previousPixelInset7;
        glowPosY = guiTexture.pixelInset.y - (glowSize * originalWidth - originalWidth) * 0.5f;
        previousPixelInset8 = glowGuiTexture.pixelInset;
        previousPixelInset8.y = glowPosY;
        glowGuiTexture.pixelInset = previousPixelInset8;
        // 20 pt at a 768 px screen height, scaled linearly; at 1080 px and scale 1 this gives
        // (int)28.125 = 28, and Russian text cuts it to (int)17.5 = 17.
        moreFromGuiText.fontSize = (int)(Screen.height * 1.0f / 768 * 20 * moreFromTextSize);
        if (TextLocalization.currentLanguage == "ru") {
            moreFromGuiText.fontSize = (int)(moreFromGuiText.fontSize * 0.625f);
        }
        // The label is anchored at the button's horizontal centre, 97% of the way up its height.
        moreFromGuiText.pixelOffset = new Vector2(guiTexture.pixelInset.x + (guiTexture.pixelInset.width * 0.5f), (guiTexture.pixelInset.y + (guiTexture.pixelInset.height * 0.97f)));
        // The clone is taken after text and offset are set, so it inherits both. It sits one unit
        // lower in local z, is transparent black until activateButton, and drops 3 px per 768 px
        // of screen height.
        moreFromGuiTextShadow = Instantiate(moreFromGuiText.gameObject) as GameObject;
        moreFromGuiTextShadow.transform.SetParent(transform);
        shadowPosZ = moreFromGuiText.gameObject.transform.localPosition.z - 1;
        previousLocalPosition = moreFromGuiTextShadow.transform.localPosition;
        previousLocalPosition.z = shadowPosZ;
        moreFromGuiTextShadow.transform.localPosition = previousLocalPosition;
        moreFromGuiTextShadow.guiText.color = new Color(0, 0, 0, 0);
        posYTextShadow = moreFromGuiTextShadow.guiText.pixelOffset.y - ((Screen.height * 1.0f / 768) * 3 * moreFromTextSize);
        previousPixelOffset = moreFromGuiTextShadow.guiText.pixelOffset;
        previousPixelOffset.y = posYTextShadow;
        moreFromGuiTextShadow.guiText.pixelOffset = previousPixelOffset;
    }

    /// <summary>
    /// Quadratic ease-out from startValue at 0 to startValue + changeInValue at duration; halfway,
    /// -c * 0.5 * (0.5 - 2) gives 0.75 of the change.
    /// </summary>
    public float QuadOut(float time, float startValue, float changeInValue, float duration)
    {
        time /= duration;
        return -changeInValue * time * (time - 2) + startValue;
    }

    /// <summary>
    /// Cubic ease-out: normalized time is shifted to the range -1..0, so halfway gives c * (-0.125
    /// + 1) = 0.875 of the change.
    /// </summary>
    public float CubicOut(float t, float b, float c, float d)
    {
        t /= d;
        t -= 1;
        return c * (t * t * t + 1) + b;
    }

    /// <summary>
    /// Four parabolic pieces with floors of 0, 0.75, 0.9375 and 0.984375 of the change give three
    /// shrinking rebounds, starting at b at t = 0 and reaching b + c at t = d.
    /// </summary>
    public float BounceOut(float t, float b, float c, float d)
    {
        t /= d;
        float value;
        if (t < 0.363636374473572f) {
            value = c * (7.5625f * t * t) + b;
        }
        else {
            if (t < 0.727272748947144f) {
                t -= 0.545454561710358f;
                value = c * (7.5625f * t * t + 0.75f) + b;
            }
            else {
                if (t < 0.909090936183929f) {
                    t -= 0.818181812763214f;
                    value = c * (7.5625f * t * t + 0.9375f) + b;
                }
                else {
                    t -= 0.954545438289642f;
                    value = c * (7.5625f * t * t + 0.984375f) + b;
                }
            }
        }
        return value;
    }
}
