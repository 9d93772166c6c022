using System.Linq;
using UnityEngine;
using static Player.Kit;

namespace Player
{
    public static partial class Scenes
    {
        static readonly string[] shapeNames = { "Circle", "Square", "Triangle", "Star", "Heart", "Moon", "Hexagon" };

        /// <summary>A draggable shape: DragObject with its link indexes, collider and blank material.</summary>
        public static GameObject ShapePrefab(string name, Vector3? size = null) { return Draggable(Prefab(name), size ?? new Vector3(1.6f, 0.4f, 1.6f)); }

        static GameObject Draggable(GameObject shape, Vector3 size)
        {
            Shape(shape, size);
            shape.Add<DragObject>();
            shape.Add<LinkShapesAndHoles>();
            return shape;
        }

        /// <summary>
        /// Lifts a shape about two units while dragged under ShapeView, with a shadow on the floor that hides
        /// while it is held and one (ShadowGeneric) that fades as it rises.
        /// </summary>
        static GameObject Lifted(GameObject shape)
        {
            DragObject drag = shape.GetComponent<DragObject>();
            drag.dragDistFromCamera = 15.5f;
            Vector3 size = shape.GetComponent<BoxCollider>().size;
            drag.staticShadow = Box(shape.name + "Shadow", shape.transform, new Vector3(0, -size.y / 2 + 0.01f, 0), new Vector3(size.x, 0.01f, size.z), false);
            // upright like a quad: ShadowGeneric turns it 90 degrees to lie on the floor
            GameObject lifted = Box(shape.name + "LiftedShadow", shape.transform, Vector3.zero, new Vector3(size.x, size.z, 0.01f), false);
            ShadowGeneric shadow = lifted.Add<ShadowGeneric>();
            shadow.maxStrength = 0.6f;
            shadow.fadeOffHeight = 4f;
            shadow.tintColor = new Color(0, 0, 0, 0);
            drag.dynamicShadow = lifted;
            return shape;
        }

        /// <summary>Looking down on the shapes (left), the column of holes (x 5.25) and the caterpillar's seat, holes 120 px apart or more.</summary>
        static void ShapeView(Level level)
        {
            level.camera.transform.position = new Vector3(0, 17, -6);
            level.camera.transform.eulerAngles = new Vector3(75, 0, 0);
        }

        /// <summary>Levels 1 and 13: holes and shapes from the pools, with the trapdoor or the balloons.</summary>
        static void Basics(Level level, bool chapter2)
        {
            ShapeView(level);
            GameControllerBasics game = level.controller.Add<GameControllerBasics>();
            game.caterpillarScript = level.caterpillarAI;
            game.shapePrefabsPool = shapeNames.Select(n => Lifted(ShapePrefab(n + "Shape"))).ToArray();
            game.holePrefabsPool = shapeNames.Select(n =>
            {
                GameObject hole = Prefab(n + "Hole");
                hole.Add<LinkShapesAndHoles>();
                Box("Edge", hole.transform, Vector3.zero, new Vector3(2f, 0.05f, 2f), false);
                Box("Plattform", hole.transform, new Vector3(0, -0.05f, 0), new Vector3(1.8f, 0.05f, 1.8f), false);
                return hole;
            }).ToArray();
            game.shapeTextures = Texes("shapeColor", 4);
            game.holeTextures = Texes("holeColor", 4);
            // One set of places, shared: the first n of them for n holes or n shapes.
            Transform[] holeRefs = Enumerable.Range(0, 5).Select(i => Obj("RefHole" + i, null, new Vector3(5.25f, 0, -8 + 4 * i)).transform).ToArray();
            Transform[] shapeRefs = Enumerable.Range(0, 9).Select(i => Obj("RefShape" + i, null, new Vector3(-3.5f + 2.5f * (i % 3), 0.2f, -3.5f + 3f * (i / 3))).transform).ToArray();
            game.refPosTransforms = Enumerable.Range(1, 9).Select(count =>
            {
                RefPositions refs = Engine.NewSerializable<RefPositions>();
                refs.refHolesTransforms = holeRefs.Take(count).ToArray();
                refs.refShapeTransforms = shapeRefs.Take(count).ToArray();
                return refs;
            }).ToArray();
            GameObject lid = Prefab("Lid");
            Box("Joint", lid.transform, Vector3.zero, new Vector3(2f, 0.1f, 2f), false);
            game.lidPrefab = lid;
            if (chapter2)
            {
                game.reward = Reward.Balloons;
                game.noOfHoles = 5;
                game.noOfDifferentShapes = 5;
                game.noOfShapeDistractors = 1;
                game.noOfColorDistractors = 1;
                game.matchColor = true;
                game.endSeqCamPos = new Vector3(0, 9, -17);
            }
            else
            {
                game.reward = Reward.TrapDoor;
                game.noOfHoles = 3;
                game.noOfDifferentShapes = 3;
                game.doHint = true;
            }
        }
    }
}
