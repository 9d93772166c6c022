using System.Linq;
using UnityEngine;
using static Player.Kit;

namespace Player
{
    public static partial class Scenes
    {
        static readonly string[] shapeNames = { "Circle", "Square", "Triangle", "Star", "Heart", "Moon", "Hexagon" };

        /// <summary>A draggable shape: DragObject with its link indexes, collider and blank material.</summary>
        public static GameObject ShapePrefab(string name)
        {
            GameObject shape = Prefab(name);
            Shape(shape, new Vector3(1.6f, 0.4f, 1.6f));
            shape.Add<DragObject>();
            shape.Add<LinkShapesAndHoles>();
            return shape;
        }

        /// <summary>Levels 1 and 13: holes and shapes from the pools, with the trapdoor or the balloons.</summary>
        static void Basics(Level level, bool chapter2)
        {
            GameControllerBasics game = level.controller.Add<GameControllerBasics>();
            game.caterpillarScript = level.caterpillarAI;
            game.shapePrefabsPool = shapeNames.Select(n => ShapePrefab(n + "Shape")).ToArray();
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
            game.refPosTransforms = Enumerable.Range(1, 9).Select(count =>
            {
                RefPositions refs = Engine.NewSerializable<RefPositions>();
                refs.refHolesTransforms = Enumerable.Range(0, count).Select(i => Obj("RefHole" + count + "_" + i, null, new Vector3(5.25f, 0, -6 + 3 * i)).transform).ToArray();
                refs.refShapeTransforms = Enumerable.Range(0, count).Select(i => Obj("RefShape" + count + "_" + i, null, new Vector3(-3.5f + 2.5f * (i % 3), 0.2f, -3.5f + 3f * (i / 3))).transform).ToArray();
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
                game.endSeqCamPos = new Vector3(0, 10, -12);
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
