using System.Collections.Generic;
using UnityEngine;
using static Player.Kit;

namespace Player
{
    /// <summary>
    /// What every level holds: the main camera with TapAndSwipeController, the floor, the caterpillar
    /// with its Cursor, and the GameController object.
    /// </summary>
    public class Level
    {
        public readonly int index;
        public readonly Camera camera;
        public readonly GameObject floor, caterpillar, cursor, controller;
        public readonly CaterpillarAI caterpillarAI;

        public Level(int index)
        {
            this.index = index;
            GameObject cam = Obj("Main Camera", null, new Vector3(0, 12, -14), "MainCamera");
            cam.transform.eulerAngles = new Vector3(40, 0, 0);
            camera = cam.Add<Camera>();
            // Every layer but 5, the UI layer, which only the UI camera draws. Keep this mask
            // equal to menu.mainCameraCullingMask in KeptObjects.
            camera.cullingMask = ~(1 << 5);
            cam.Add<TapAndSwipeController>();

            // A box 1 high centred at y -0.5 puts the floor's top face at y 0. It spans x -40..40
            // and z -30..30.
            floor = Box("Floor", null, new Vector3(0, -0.5f, 0), new Vector3(80, 1, 60));
            floor.Add<Floor>();

            // z -50 is past the floor's near edge at -30, so the cursor starts off the floor.
            cursor = Obj("Cursor", null, new Vector3(0, 0, -50));
            Anim(cursor, ("CursorAnim", 0.5f));

            caterpillar = Caterpillar();
            caterpillarAI = caterpillar.GetComponent<CaterpillarAI>();
            controller = Obj("GameController", null, Vector3.zero, "GameController");
        }

        GameObject Caterpillar()
        {
            GameObject c = Obj("Caterpillar", null, new Vector3(-20, 0, 0), "Caterpillar");
            NavMeshAgent agent = c.Add<NavMeshAgent>();
            agent.speed = 3.5f;
            agent.stoppingDistance = 0.1f;
            Animation anim = Anim(c, ("Sit", 1f), ("Walk", 1f), ("Run", 0.6f), ("JumpToSit", 0.8f), ("HangOnBalloon", 2f),
                ("HitTheBall", 1.2f), ("Eat", 1.5f), ("EatOut", 2f));
            // Only Walk, Sit and HangOnBalloon loop; the other clips play once.
            anim["Walk"].wrapMode = WrapMode.Loop;
            anim["Sit"].wrapMode = WrapMode.Loop;
            anim["HangOnBalloon"].wrapMode = WrapMode.Loop;
            c.Add<BoxCollider>().size = new Vector3(1.2f, 1.2f, 3f);
            c.Add<AudioSource>(); // eat plays the munching on it

            GameObject root = Obj("Root", c.transform);
            List<Transform> segments = new List<Transform>();
            Transform parent = root.transform;
            // Each bone is parented to the one before, so the offsets add up. Segment1 sits 1.2
            // ahead of Root and 0.3 up, and each later bone sits 0.6 behind its parent, so
            // Segment5 ends at z 1.2 - 4 × 0.6 = -1.2.
            for (int i = 1; i <= 5; i++)
            {
                GameObject bone = Obj("Segment" + i, parent, new Vector3(0, i == 1 ? 0.3f : 0, i == 1 ? 1.2f : -0.6f));
                parent = bone.transform;
                // These floating segments are children of the caterpillar, not of the bone chain.
                // They, not the bones, go into body.segments.
                segments.Add(Obj("Floatng-Segment" + i, c.transform).transform);
            }
            // Find("Segment1") only succeeds after the loop has made the bone, so the head has to
            // be made here and not earlier.
            Transform head = Obj("HeadHead", root.transform.Find("Segment1"), new Vector3(0, 0.4f, 0.3f)).transform;
            // Three links, each 0.2 above the one before. The first sits 0.3 above the head and x
            // to its side.
            Transform[] Ear(string side, float x)
            {
                Transform e0 = Obj("Ear" + side + "0", head, new Vector3(x, 0.3f, 0)).transform;
                Transform e1 = Obj("Ear" + side + "1", e0, new Vector3(0, 0.2f, 0)).transform;
                Transform e2 = Obj("Ear" + side + "2", e1, new Vector3(0, 0.2f, 0)).transform;
                return new[] { e0, e1, e2 };
            }
            CaterpillarBody body = c.Add<CaterpillarBody>();
            body.segments = segments.ToArray();
            body.earChainL = Ear("L", -0.2f);
            body.earChainR = Ear("R", 0.2f);
            body.shadowRenderers = new Renderer[] { Box("CaterpillarShadow", c.transform, new Vector3(0, 0.01f, 0), new Vector3(1.2f, 0.01f, 3f), false).GetComponent<Renderer>() };

            CaterpillarAI ai = c.Add<CaterpillarAI>();
            ai.catRenderer = Box("Cat_Body", c.transform, new Vector3(0, 0.6f, 0), new Vector3(1f, 1f, 3f), false).GetComponent<Renderer>();
            ai.closedEyeMeshRenderer = Box("ClosedEyes", head, new Vector3(0, 0.1f, 0.3f), new Vector3(0.5f, 0.1f, 0.05f), false).GetComponent<Renderer>();
            // The closed eyes start hidden.
            ai.closedEyeMeshRenderer.enabled = false;
            // At the origin of its parent: flyUp holds it there through a stand-in at local zero.
            ai.balloonAnchor = Obj("BalloonAnchor", Obj("BalloonHold", c.transform, new Vector3(0, 1.5f, 0)).transform).transform;
            ai.balloonPrefab = Balloon();
            ai.munchingSounds = new[] { Sound("sfx/munching") };
            ai.sitSound = Sound("sfx/object_slot1");
            return c;
        }

        public static GameObject Balloon()
        {
            GameObject b = Prefab("Balloon");
            Balloon balloon = b.Add<Balloon>();
            balloon.balloonPivotRigidbody = b.Add<Rigidbody>();
            balloon.balloonPivotRigidbody.mass = 0.1f;
            balloon.balloonPivotRigidbody.isKinematic = true; // held at the anchor until releaseBalloon lets it go
            // The body starts 2.5 above the pivot. The spring joint below hangs it from the
            // pivot's Rigidbody, so that Rigidbody has to exist first.
            GameObject body = Box("BalloonBody", b.transform, new Vector3(0, 2.5f, 0), Vector3.one, false);
            balloon.balloonTransform = body.transform;
            balloon.balloonRigidbody = body.Add<Rigidbody>();
            balloon.balloonCollider = body.Add<SphereCollider>();
            balloon.balloonCollider.radius = 0.62f;
            balloon.balloonCenter = Obj("BalloonCenter", body.transform, new Vector3(0, 0.5f, 0)).transform;
            balloon.stringSpringJoint = body.Add<SpringJoint>();
            balloon.stringSpringJoint.connectedBody = balloon.balloonPivotRigidbody;
            balloon.lineRenderer = b.Add<LineRenderer>();
            balloon.balloonTextures = Texes("balloon", 4);
            return b;
        }
    }
}
