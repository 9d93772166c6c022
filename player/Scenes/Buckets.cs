using System.Linq;
using UnityEngine;
using static Player.Kit;

namespace Player
{
    public static partial class Scenes
    {
        static readonly string[] bucketShapeNames = shapeNames.Concat(new[] { "Oval", "Diamond", "Pentagon", "Cross", "Arrow" }).ToArray();
        static readonly string[] bucketColorNames = { "Red", "Orange", "Yellow", "Green", "Blue", "Purple", "Pink", "Brown", "Grey", "Turquoise" };

        static Texture2D[] BucketTexes(string prefix, int count = 10) { return bucketColorNames.Take(count).Select(c => Tex(prefix + c)).ToArray(); }

        /// <summary>What the three bucket levels share: a lower camera, three buckets in a row (Bucket with
        /// its label, snap point, balloon anchor, shadow and own balloon prefab), the places for the
        /// shapes in a grid, and the trapdoor lid.</summary>
        class BucketRow
        {
            public GameObject[] snapPoints;
            public Renderer[] labels;
            public Balloon[] balloons;
            public Transform[] refs;
            public GameObject lid;

            public BucketRow(Level l, int refCount)
            {
                // Low enough that a full bucket rising away leaves the screen (Bucket rises until twice the height).
                l.camera.transform.position = new Vector3(0, 9, -16);
                l.camera.transform.eulerAngles = new Vector3(25, 0, 0);
                snapPoints = new GameObject[3];
                labels = new Renderer[3];
                balloons = new Balloon[3];
                for (int i = 0; i < 3; i++)
                {
                    GameObject b = Obj("Bucket" + (i + 1), null, new Vector3(-7 + 7 * i, 0, 4));
                    BoxCollider c = b.Add<BoxCollider>();
                    c.size = new Vector3(2.4f, 2, 2.4f);
                    c.center = Vector3.up;
                    Box("BucketBody", b.transform, Vector3.up, new Vector3(2.4f, 2, 2.4f), false).Add<NavMeshObstacle>();
                    labels[i] = Box("Label", b.transform, new Vector3(0, 1, -1.25f), new Vector3(1.2f, 1.2f, 0.05f), false).GetComponent<Renderer>();
                    snapPoints[i] = Obj("SnapPoint", b.transform, new Vector3(0, 2, 0));
                    Bucket bucket = b.Add<Bucket>();
                    bucket.balloonAnchor = Obj("BalloonAnchor", b.transform, new Vector3(0, 2, 0)).transform;
                    bucket.staticShadow = Box("BucketShadow", b.transform, new Vector3(0, 0.01f, 0), new Vector3(2.8f, 0.01f, 2.8f), false);
                    bucket.balloonPrefab = Level.Balloon();
                    balloons[i] = bucket.balloonPrefab.GetComponent<Balloon>();
                }
                int cols = refCount > 9 ? 4 : 3;
                refs = Enumerable.Range(0, refCount).Select(i =>
                    Obj("ShapePlace" + (i + 1), null, new Vector3((i % cols - (cols - 1) / 2f) * (cols > 3 ? 5 : 6), 0, -2.5f - 2.5f * (i / cols))).transform).ToArray();
                lid = Prefab("Lid");
                Box("Joint", lid.transform, Vector3.zero, new Vector3(2f, 0.1f, 2f), false);
            }
        }

        /// <summary>A shape lying on the floor, held about three units up while dragged under the bucket camera.</summary>
        static GameObject BucketShape(string name, float size)
        {
            GameObject shape = ShapePrefab(name, new Vector3(1.6f, size, 1.6f));
            shape.transform.position = new Vector3(0, size / 2, 0);
            shape.GetComponent<DragObject>().dragDistFromCamera = 12;
            return shape;
        }

        static GameObject[] BucketShapes() { return bucketShapeNames.Select(n => BucketShape(n + "Shape", 0.4f)).ToArray(); }

        /// <summary>Level 5: three groups of three shapes, a bucket labelled with each group's shape.</summary>
        static void Buckets(Level l)
        {
            BucketRow row = new BucketRow(l, 9);
            GameControllerBuckets game = l.controller.Add<GameControllerBuckets>();
            game.caterpillarScript = l.caterpillarAI;
            game.shapePrefabs = BucketShapes();
            game.labelMaterials = bucketShapeNames.Select(n => Mat(n + "Label", Tex(n + "Label"))).ToArray();
            game.snapPoints = row.snapPoints;
            game.shapeTextures = BucketTexes("shape_");
            game.refTransforms = row.refs;
            game.labelRenderers = row.labels;
            game.lidPrefab = row.lid;
        }

        /// <summary>Level 6: buckets labelled by colour, three shapes of each colour and three fillers of other colours.</summary>
        static void ColorBuckets(Level l)
        {
            BucketRow row = new BucketRow(l, 12);
            GameControllerColorBuckets game = l.controller.Add<GameControllerColorBuckets>();
            game.caterpillarScript = l.caterpillarAI;
            game.shapePrefabs = BucketShapes();
            game.labelTextures = BucketTexes("label_");
            game.snapPoints = row.snapPoints;
            game.shapeTextures = BucketTexes("shape_");
            game.refTransforms = row.refs;
            game.labelRenderers = row.labels;
            game.balloonTextures = BucketTexes("balloon_");
            game.balloonScript = row.balloons;
            game.lidPrefab = row.lid;
        }

        /// <summary>Level 7: balls in shades of one colour family per bucket, and distractor balls of other families.</summary>
        static void BucketsAndShadedBalls(Level l)
        {
            BucketRow row = new BucketRow(l, 12);
            GameControllerBucketsAndShadedBalls game = l.controller.Add<GameControllerBucketsAndShadedBalls>();
            game.caterpillarScript = l.caterpillarAI;
            game.labelTextures = BucketTexes("label_", 6);
            game.sevenShadesTextures = BucketTexes("shades_", 6);
            game.distractorTextures = BucketTexes("distractor_", 6);
            game.shadedMaterials = Enumerable.Range(1, 7).Select(i => Mat("Shade" + i)).ToArray();
            game.distractorMaterial = Mat("Distractor");
            game.refPosTransforms = row.refs;
            game.ballPrefab = BucketShape("Ball", 1.6f);
            game.labelRenderers = row.labels;
            game.snapPoints = row.snapPoints;
            game.balloonTextures = BucketTexes("balloon_", 6);
            game.balloonScript = row.balloons;
            game.lidPrefab = row.lid;
        }
    }
}
