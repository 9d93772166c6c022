using UnityEngine;
using UnityEngine.UI;
using static Player.Kit;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The example scene for the parts that no level holds, with the objects kept for the whole
        /// run: a 3D no-connection dialogue on layer UIDialogues under its own camera, the "more
        /// from" button of the older GUI read by the main camera's DummyInputController, and Demo.
        /// </summary>
        static void Legacy()
        {
            Kept k = KeptObjects();
            int dialogues = LayerMask.NameToLayer("UIDialogues");
            GameObject main = Obj("Main Camera", null, new Vector3(0, 1, -10), "MainCamera");
            main.Add<Camera>().cullingMask = k.menu.mainCameraCullingMask = ~(1 << 5 | 1 << dialogues);
            main.Add<DummyInputController>();

            // The dialogue: its camera with UIInputController holds the notice, whose fade and blue
            // background report to it; removing the notice's parent removes them all.
            GameObject root = Obj("DialogueCamera", null, new Vector3(0, 100, 0));
            Camera cam = root.Add<Camera>();
            cam.orthographic = true;
            cam.depth = 2;
            cam.cullingMask = 1 << dialogues;
            root.Add<UIInputController>();
            GameObject notice = Obj("NoInternetDialogue", root.transform, new Vector3(0, 0, 10));
            NoInternetDialogueIAP iap = notice.Add<NoInternetDialogueIAP>();
            Box("Fade", notice.transform, new Vector3(0, 0, 1), new Vector3(30, 20, 0.1f)).Add<UIFade>();
            GameObject blue = Box("BlueBG", notice.transform, new Vector3(0, 2, 0), new Vector3(7, 3, 0.1f));
            ColliderTap tap = blue.Add<ColliderTap>();
            tap.onTap = new UnityEngine.Events.UnityEvent();
            On(tap.onTap, iap, "blueBGTapped");
            iap.noInternetMessageTextGO = Obj("Message", blue.transform, new Vector3(0, 0, -0.2f)).Add<TextMesh>();
            foreach (Transform t in root.GetComponentsInChildren<Transform>()) t.gameObject.layer = dialogues;

            // The "more from" button: a GUITexture at the screen's origin, its glow and its label.
            GameObject button = Obj("PriveTecButton");
            button.Add<GUITexture>().texture = Tex("MoreFromLogo");
            PriveTecButton more = button.Add<PriveTecButton>();
            GameObject glow = Obj("Glow", button.transform, new Vector3(0, 0, -1));
            more.glowGuiTexture = glow.Add<GUITexture>();
            more.glowGuiTexture.texture = Tex("MoreFromGlow");
            more.moreFromGuiText = Obj("MoreFromText", button.transform, new Vector3(0, 0, 1)).Add<GUIText>();
            more.moreFromGuiText.anchor = TextAnchor.UpperCenter;
            // The button puts the shelf on no canvas, so here the shelf is a canvas of its own.
            more.bookShelfPrefab = k.menu.bookShelfPrefab;
            more.bookShelfPrefab.Add<Canvas>().sortingOrder = 1;
            more.bookShelfPrefab.Add<GraphicRaycaster>();

            Obj("Demo").Add<Demo>();
        }
    }
}
