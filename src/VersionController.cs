/*
 * A singleton that holds the product version chosen in the inspector. On Awake it activates every
 * SEGameObjects entry when the version is iOS_SE or Google_SE. Scripts that read Instance.version
 * in Start rely on this Awake having run first.
 */
using UnityEngine;

[System.Serializable]
public class VersionController : MonoBehaviour
{

    public ProductVersion version;
    public GameObject[] SEGameObjects;

    [System.NonSerialized]
	public static VersionController Instance;

    public void Awake ()
    {
        Instance = this;
        if (version == ProductVersion.iOS_SE || version == ProductVersion.Google_SE) {
            for (int i = 0; i<SEGameObjects.Length; i++) {
                SEGameObjects [i].SetActive (true);
            }
        }
    }

}
