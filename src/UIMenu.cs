/*
 * A persistent menu canvas, reached through a static Instance, that other scripts call to open
 * dialogues and load levels. Awake picks the canvas reference height from the physical screen
 * size. Dialogues register on a list whose last entry counts as the top one. Escape closes that
 * entry by name, or opens the exit dialogue when the list is empty. Chapter taps either load a
 * purchased chapter or push the main menu off screen and show a purchase menu. On level loads the
 * splash is cleared and the screen fades in from white.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Utopia;
using System.Collections.Generic;

[System.Serializable]
public class UIMenu : MonoBehaviour
{

    public GameObject[] splashGOs;
    public Image fadeImage;
    public GameObject mainMenuButtonGO;
    public GameObject mainMenu;
    public Toggle audioToggle;
    [System.NonSerialized]
	public static UIMenu Instance;

    public bool isScreenBig = true;
    public RectTransform canvasRect;
    public CanvasScaler canvasScaler;
    public GameObject twoOptionsMenuPrefab;
    public GameObject carouselMenuPrefab;
    public GameObject bookShelfPrefab;
    public GameObject mutePanel;
    public GameObject parentGateIAPPrefab;
    public GameObject purchaseFailedPrefab;
    public GameObject purchaseInProgressPrefab;
    public GameObject noInternetPrefab;
    public GameObject exitDialoguePrefab;

    GameObject nextMenu;

    public List<GameObject> openDialogues;

    public Sprite priveTecSprite;
    public Sprite SESprite;

    public Image moreFromImage;
    public GameObject moreFromTextGO;

    public LayerMask mainCameraCullingMask;

    GameObject purchaseInProgressPanel;

    public void Awake ()
    {
        float screenDPI = Screen.dpi;

        // A DPI below 2 is treated as unknown, and heights that divide by 768 count as big. For
        // example, 1920x1080 at 440 dpi has a diagonal of about 2202.9 pixels, which is about 5.0
        // inches, so it is not big and the reference height becomes 560.
        if (screenDPI >= 2 && Screen.height % 768 != 0) {
            float screenDiag = Mathf.Sqrt (Screen.height * Screen.height + Screen.width * Screen.width);
            float screenInches = Mathf.Round ((screenDiag / screenDPI) * 10) / 10;
            isScreenBig = (screenInches > 7);
        } else {
            isScreenBig = true;
        }

        int referenceDimension = (isScreenBig) ? 768 : 560;
        // Only the reference Y is replaced; the reference X is kept.
        canvasScaler.referenceResolution = canvasScaler.referenceResolution.WithYSetTo (referenceDimension);

        // Instance is set in Awake, so other components can use it from their own Start.
        Instance = this;
        DontDestroyOnLoad (gameObject);
        // Creating the list here replaces anything serialized into it.
        openDialogues = new List<GameObject> ();
    }

    public void Start ()
    {
        // The toggle is on when the stored MusicMuted value is 1.
        audioToggle.isOn = ((PlayerPrefs.GetInt ("MusicMuted", 0) == 1)) ? true : false;

        if (VersionController.Instance.version == ProductVersion.iOS_SE
            || VersionController.Instance.version == ProductVersion.Google_SE) {
            moreFromImage.sprite = SESprite;
            moreFromTextGO.SetActive (false);
        } else {
            moreFromImage.sprite = priveTecSprite;
            moreFromTextGO.SetActive (true);
        }
    }

    public void Update ()
    {
        if (Input.GetKeyUp (KeyCode.Escape)) {
            if (openDialogues.Count > 0) {
                // An entry destroyed without unregistering reads as null. It is only popped, so
                // that Escape press closes nothing. A live top dialogue needs a fadeTapped method
                // to receive the message.
                if (openDialogues [openDialogues.Count - 1] != null) {
                    openDialogues [openDialogues.Count - 1].SendMessage ("fadeTapped");
                } else {
                    openDialogues.RemoveAt (openDialogues.Count - 1);
                }
            } else {
                GameObject exitDialogueGO = (GameObject)(Instantiate (exitDialoguePrefab));
                exitDialogueGO.transform.SetParent (canvasRect, false);
            }
        }
    }

    /// <summary>
    /// The alpha rises linearly from 0 to 1 while the elapsed time is below the duration. The loop
    /// usually ends short of 1, so the last line forces full opacity. A zero duration skips the
    /// loop and goes straight to opaque.
    /// </summary>
    public IEnumerator fadeOutWhite (float fadeDuration)
    {
        float time = 0;
        fadeImage.gameObject.SetActive (true);
        fadeImage.color = Color.white;

        while (time < fadeDuration) {
            fadeImage.color = fadeImage.color.WithAlphaSetTo (Tween.Linear (time, 0, 1, fadeDuration));
            time += Time.deltaTime;
            yield return null;
        }

        fadeImage.color = fadeImage.color.WithAlphaSetTo (1);
    }

    /// <summary>
    /// This is the reverse fade. The image starts fully white, and at the end it is deactivated so
    /// it no longer covers the scene.
    /// </summary>
    public IEnumerator fadeInWhite (float fadeDuration)
    {
        float time = 0;
        fadeImage.gameObject.SetActive (true);
        fadeImage.color = Color.white;

        while (time < fadeDuration) {
            fadeImage.color = fadeImage.color.WithAlphaSetTo (Tween.Linear (time, 1, -1, fadeDuration));
            time += Time.deltaTime;
            yield return null;
        }

        fadeImage.gameObject.SetActive (false);
    }

    public void OnLevelWasLoaded (int levelIndex)
    {

        // Levels above 0 remove the splash objects, show the menu button, fade in from white over
        // one second and enable input after 0.2 s. Every level, including 0, hides the main menu
        // and restores the main camera's culling mask.
        if (levelIndex > 0) {
            for (int i=0; i < splashGOs.Length; i++) {
                if (splashGOs [i] != null) {
                    Destroy (splashGOs [i]);
                }
            }
        }

        if (levelIndex > 0) {
            mainMenuButtonGO.SetActive (true);
            StartCoroutine (fadeInWhite (1));
            StartCoroutine (enableInputWithDelay (.2f));
        }

        mainMenu.SetActive (false);
        Camera.main.cullingMask = mainCameraCullingMask;
    }

    public IEnumerator enableInputWithDelay (float d)
    {
        yield return new WaitForSeconds (d);
        // The main camera must have a component that handles enableInput.
        Camera.main.SendMessage ("enableInput", true);
    }

    public void loadLevel (int levelIndex)
    {
        // The time scale is reset first so that a paused or slowed time scale does not carry into
        // the new level.
        Time.timeScale = 1;
        Application.LoadLevel (levelIndex);
    }

    public void displayBookshelf ()
    {
        GameObject bookShelfGO = (GameObject)(Instantiate (bookShelfPrefab));
        bookShelfGO.transform.SetParent (canvasRect, false);
        PlayerPrefs.SetInt ("UserLookedAtLatestBookshelf", 1);
    }

    public void audioToggleValueChanged (bool b)
    {
        // Turning the toggle off shows the mute panel. The toggle's graphic is hidden while the
        // toggle is on and fully visible while it is off.
        if (!b)
            mutePanel.SetActive (true);
        audioToggle.targetGraphic.color = audioToggle.targetGraphic.color.WithAlphaSetTo ((b) ? 0 : 1);
    }

    public void chapterButtonTapped (string chapterName)
    {
        // A purchased chapter loads its first level. Otherwise, SE versions store the chapter as
        // the requested IAP element, which TwoOptionsPanel.Start reads, and show the two-options
        // panel. Google_Global shows the carousel.
        if (IAPManager.Instance.iapElementsDict [chapterName].purchased) {
            loadLevel (IAPManager.Instance.iapElementsDict [chapterName].levelStartIndex);
        } else {
            if (VersionController.Instance.version == ProductVersion.iOS_SE
                || VersionController.Instance.version == ProductVersion.Google_SE) {

                IAPManager.Instance.requestedIAPElement = IAPManager.Instance.iapElementsDict [chapterName];

                nextMenu = (GameObject)(Instantiate (twoOptionsMenuPrefab));
            }
            if (VersionController.Instance.version == ProductVersion.Google_Global) {
                nextMenu = (GameObject)(Instantiate (carouselMenuPrefab));
            }

            RectTransform nextMenuRect = (RectTransform)(nextMenu.GetComponent (typeof(RectTransform)));
            nextMenuRect.SetParent (canvasRect, false);

            RectTransform mainMenuRect = (RectTransform)(mainMenu.GetComponent (typeof(RectTransform)));
            // The main menu is moved 1024 units down, out of view, while the purchase menu is
            // shown. ResetMainMenuRect puts both offsets back to 0.
            mainMenuRect.offsetMin = mainMenuRect.offsetMin.WithYSetTo (-1024);
            mainMenuRect.offsetMax = mainMenuRect.offsetMax.WithYSetTo (-1024);
        }
    }

    public void ResetMainMenuRect ()
    {
        RectTransform mainMenuRect = (RectTransform)(mainMenu.GetComponent (typeof(RectTransform)));
        mainMenuRect.offsetMin = mainMenuRect.offsetMin.WithYSetTo (0);
        mainMenuRect.offsetMax = mainMenuRect.offsetMax.WithYSetTo (0);
    }

    public void DisplayIAPParentGate ()
    {
        // While a purchase is running, the in-progress panel replaces the parent gate. Its
        // reference is kept so DestroyPurchaseInProgressWindow can remove it.
        if (IAPManager.Instance.purchaseInProgress) {
            purchaseInProgressPanel = (GameObject)(Instantiate (purchaseInProgressPrefab));
            purchaseInProgressPanel.transform.SetParent (canvasRect, false);
        } else {		
            GameObject parentGateIAPGo = (GameObject)(Instantiate (parentGateIAPPrefab));
            parentGateIAPGo.transform.SetParent (canvasRect, false);
        }
    }

    public void DestroyPurchaseInProgressWindow ()
    {
        if (purchaseInProgressPanel != null) {
            Destroy (purchaseInProgressPanel);
        }
    }

    public void DestroyTwoOptionsWindow ()
    {
        if (nextMenu != null) {
            Destroy (nextMenu);
        }
    }

    public void DisplayPurchaseFailedPrefab ()
    {
        GameObject purchaseFailedGO = (GameObject)(Instantiate (purchaseFailedPrefab));
        purchaseFailedGO.transform.SetParent (canvasRect, false);
    }

    public void RegisterDialogue (GameObject dialogueGO)
    {
        // Duplicates are ignored, and a new dialogue becomes the last entry, which Escape closes
        // first.
        if (!openDialogues.Contains (dialogueGO))
            openDialogues.Add (dialogueGO);
    }

    public void UnregisterDialogue (GameObject dialogueGO)
    {
        if (openDialogues.Contains (dialogueGO))
            openDialogues.Remove (dialogueGO);
        // Trailing destroyed entries are popped so that the last entry is a live dialogue for the
        // next Escape.
        while (openDialogues.Count > 0 && openDialogues [openDialogues.Count - 1] == null) {
            openDialogues.RemoveAt (openDialogues.Count - 1);
        }
    }

    public void DisplayNoConnectionDialogue ()
    {
        GameObject noInternetGO = (GameObject)(Instantiate (noInternetPrefab));
        noInternetGO.transform.SetParent (canvasRect, false);
    }

}
