using System.Linq;
using UnityEngine;
using static Player.Kit;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Level 10: three holes that take three shapes each, and the flowers that grow from them.</summary>
        static void Garden(Level l)
        {
            GameControllerGarden game = l.controller.Add<GameControllerGarden>();
            game.caterpillarScript = l.caterpillarAI;
            GameObject[] holes = Enumerable.Range(1, 3).Select(i =>
                Box("Hole" + i, null, new Vector3(-10 + 6 * i, 0, 3), new Vector3(2f, 0.05f, 2f), false)).ToArray();
            game.dragShapes = Enumerable.Range(0, 9).Select(i =>
            {
                GameObject shape = (GameObject)Object.Instantiate(ShapePrefab("Seed", new Vector3(1.6f, 0.4f, 1.6f)));
                shape.name = "Seed" + (i + 1);
                shape.transform.position = i < 5 ? new Vector3(-8 + 4 * i, 0.2f, -5) : new Vector3(-6 + 4 * (i - 5), 0.2f, -2);
                DragObject drag = shape.GetComponent<DragObject>();
                drag.availableSnapPoints = holes.ToList();
                drag.fittingSnapPoints = holes.ToList();
                return shape;
            }).ToArray();
            game.flowerPrefabs = Enumerable.Range(1, 4).Select(Flower).ToList();
        }

        /// <summary>A flower: a stem of five nested segments and a blossom, its tap collider off until grown.</summary>
        static GameObject Flower(int n)
        {
            GameObject flower = Prefab("Flower" + n);
            BoxCollider box = flower.Add<BoxCollider>();
            box.center = new Vector3(0, 2, 0);
            box.size = new Vector3(1.2f, 4, 1.2f);
            box.enabled = false;
            Transform parent = flower.transform;
            FlowerGrow grow = flower.Add<FlowerGrow>();
            grow.segments = Enumerable.Range(1, 5).Select(i =>
                parent = Box("Stem" + i, parent, new Vector3(0, i == 1 ? 0 : 0.7f, 0), new Vector3(0.15f, 0.7f, 0.15f), false).transform).ToArray();
            Box("Blossom", parent, new Vector3(0, 0.7f, 0), new Vector3(1, 0.3f, 1), false);
            return flower;
        }

        /// <summary>
        /// Levels 11 and 12: two wheels with outline holes, the door to the exit and, for 12, the toy train that carries
        /// eight shapes; the view is narrowed so that the train's wrap points, found from the panned-in camera, lie off screen.
        /// </summary>
        static void Machines(Level l, bool train)
        {
            l.camera.fieldOfView = 40;
            Obj("ShadowProjector").Add<Projector>();
            MachinesGameController game = l.controller.Add<MachinesGameController>();
            game.wheelTransforms = new[] { Wheel("Wheel1", new Vector3(-4.5f, 1.2f, 3), 3f), Wheel("Wheel2", new Vector3(3.5f, 1, 4), 4.4f) };
            game.wheelOneRadius = 2.2f;
            game.wheelTwoRadius = 3.5f;
            game.numberOfShapesOnWheelOne = train ? 4 : 3;
            game.numberOfShapesOnWheelTwo = 4;
            int[] sides = { 16, 4, 3, 10, 12, 8, 6, 5 };
            string[] names = shapeNames.Append("Pentagon").ToArray();
            game.shapes = names.Select(n => { GameObject s = ShapePrefab(n + "Shape", new Vector3(1.6f, 0.4f, 1.6f)); s.transform.position = new Vector3(0, 0.2f, 0); return s; }).ToArray();
            game.outlines = names.Select((n, i) => Outline(n + "Outline", sides[i])).ToArray();
            game.textures = Texes("machineShape", 4);
            game.refTransforms = Enumerable.Range(0, train ? 1 : 7).Select(i => Obj("ShapeSpot" + (i + 1), null,
                train ? new Vector3(0, 0, -4) : i < 4 ? new Vector3(-5.5f + 3.5f * i, 0, -5) : new Vector3(-0.5f + 3.5f * (i - 4), 0, -2.5f)).transform).ToArray();

            game.door = Obj("Door", null, new Vector3(8, 0, 1.5f)).transform;
            Box("DoorLeaf", game.door, new Vector3(0, 1.5f, 1), new Vector3(0.2f, 3, 2), false);
            game.levelExit = Obj("LevelExit", null, new Vector3(11, 0, 2.5f)).transform;
            game.levelExitObstacle = Obj("ExitObstacle", game.door).Add<NavMeshObstacle>();
            foreach (Transform wheel in game.wheelTransforms) Obj("WheelObstacle", null, wheel.position).Add<NavMeshObstacle>();
            if (train) ToyTrain();
        }

        /// <summary>A wheel standing upright toward the camera: a disc mesh with its mesh collider, turned by Wheel.</summary>
        static Transform Wheel(string name, Vector3 position, float radius)
        {
            GameObject wheel = Obj(name, null, position);
            Mesh disc = Polygon(24, radius, true);
            wheel.Add<MeshFilter>().sharedMesh = disc;
            wheel.Add<MeshRenderer>().sharedMaterial = Mat(name);
            wheel.Add<MeshCollider>().sharedMesh = disc;
            wheel.Add<Wheel>();
            return wheel.transform;
        }

        /// <summary>A hole's outline: a flat polygon that CreateLineFromMesh turns into a line strip, stood up to face the camera.</summary>
        static GameObject Outline(string name, int sides)
        {
            GameObject outline = Prefab(name);
            outline.transform.rotation = Quaternion.Euler(-90, 0, 0);
            outline.Add<MeshFilter>().sharedMesh = Polygon(sides, 0.8f, false, sides == 10);
            outline.Add<MeshRenderer>();
            CreateLineFromMesh line = outline.Add<CreateLineFromMesh>();
            line.normalMaterial = Mat(name);
            line.hlMaterial = Mat(name + "Highlight");
            return outline;
        }

        /// <summary>A flat polygon fanned from its first corner, in the XZ plane or (disc) the XY plane; a star alternates its radius.</summary>
        static Mesh Polygon(int sides, float radius, bool xy, bool star = false)
        {
            Mesh mesh = new Mesh { name = "Polygon" + sides };
            mesh.vertices = Enumerable.Range(0, sides).Select(i =>
            {
                float a = i * 2 * Mathf.PI / sides, r = star && i % 2 == 1 ? radius / 2 : radius;
                return xy ? new Vector3(Mathf.Sin(a) * r, Mathf.Cos(a) * r, 0) : new Vector3(Mathf.Sin(a) * r, 0, Mathf.Cos(a) * r);
            }).ToArray();
            mesh.triangles = Enumerable.Range(1, sides - 2).SelectMany(i => new[] { 0, i, i + 1 }).ToArray();
            mesh.uv = new Vector2[sides];
            mesh.RecalculateBounds();
            return mesh;
        }

        /// <summary>Level 12's train: the template wagon that ToyTrain copies, and the track it is dragged by.</summary>
        static void ToyTrain()
        {
            GameObject wagon = Obj("Wagon", null, Vector3.zero);
            Box("WagonBody", wagon.transform, new Vector3(0, 0.1f, 0), new Vector3(3.4f, 0.2f, 2f), false);
            Obj("WagonFront", wagon.transform, new Vector3(-1.85f, 0, 0));
            Obj("WagonEnd", wagon.transform, new Vector3(1.85f, 0, 0));
            Obj("Wheels1", wagon.transform, new Vector3(-1.2f, 0.3f, 0));
            Obj("Wheels2", wagon.transform, new Vector3(1.2f, 0.3f, 0));
            GameObject track = Obj("ToyTrain", null, new Vector3(0, 0, -4));
            BoxCollider rail = track.Add<BoxCollider>();
            rail.center = new Vector3(0, 0.05f, -1.5f);
            rail.size = new Vector3(80, 0.1f, 3);
            track.Add<ToyTrain>().firstWagonTransform = wagon.transform;
        }
    }
}
