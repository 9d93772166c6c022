using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Player.Kit;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Level 3: a row of fruit whose last three places are holes, the caterpillar eats out of the last.</summary>
        static void Patterns(Level l)
        {
            PatternView(l);
            GameControllerPatterns game = l.controller.Add<GameControllerPatterns>();
            game.fullPattern = new List<int> { 0, 1, 2, 0, 1, 2 };
            game.puzzleLength = 3;
            game.leftoverItems = 1;
            game.itemsPrefabsPool = new[] { "Apple", "Pear", "Orange", "Plum" }.Select(name =>
            {
                GameObject item = PatternPiece(name, new Vector3(1.8f, 1.8f, 1.8f));
                Box("Shadow", item.transform, new Vector3(0, -0.85f, 0), new Vector3(2f, 0.01f, 2f), false).Inactive();
                Mesh holed = Cube(new Vector3(1.8f, 1.8f, 1.8f));
                holed.name = name + "WithHole";
                item.Add<MeshWithHoleHolder>().meshWithHole = holed;
                return item;
            }).ToList();
            game.holePrefab = PatternHole();
        }

        /// <summary>Levels 4 and 14: disks coloured and patterned from one texture of 3x3 tiles; one is knocked over at the end.</summary>
        static void PatternsColor(Level l, bool patternMode)
        {
            PatternView(l);
            GameControllerPatternsColor game = l.controller.Add<GameControllerPatternsColor>();
            game.patternType = patternMode ? PatternType.Pattern : PatternType.Color;
            game.fullPattern = patternMode ? new List<int> { 0, 1, 1, 0, 1, 1, 0 } : new List<int> { 0, 1, 2, 0, 1, 2 };
            game.puzzleLength = 3;
            game.leftoverItems = 1;
            if (patternMode) game.draggableObjectIndexes = new[] { 1, 0, 1, 2 };
            GameObject disk = PatternPiece("Disk", new Vector3(2f, 0.4f, 2f));
            disk.GetComponent<Renderer>().sharedMaterial.mainTexture = Tex("diskPatterns");
            disk.Add<Rigidbody>().isKinematic = true;
            disk.GetComponent<BoxCollider>().center = new Vector3(0, 0.2f, 0); // on the floor, so the knocked disk lands on it
            disk.GetComponent<DragObject>().dynamicShadow = Box("DiskShadow", disk.transform, new Vector3(0, -0.19f, 0), new Vector3(2.2f, 0.01f, 2.2f), false);
            game.circlePrefab = disk;
            game.holePrefab = PatternHole();
        }

        /// <summary>An orthographic camera over the row (z 0) and the loose pieces (z about -15); the caterpillar sits aside.</summary>
        static void PatternView(Level l)
        {
            l.camera.orthographic = true;
            l.camera.orthographicSize = 8;
            l.camera.transform.position = new Vector3(0, 10, -21.32f);
            l.camera.transform.eulerAngles = new Vector3(30, 0, 0);
            l.caterpillar.transform.position = new Vector3(-9, 0, -8);
            l.caterpillar.transform.eulerAngles = new Vector3(0, 90, 0);
        }

        /// <summary>A piece that keeps its own turn while dragged, so the last one can be set to -45 degrees.</summary>
        static GameObject PatternPiece(string name, Vector3 size)
        {
            GameObject piece = Shape(Prefab(name), size);
            piece.Add<DragObject>().alignRotation = false;
            return piece;
        }

        static GameObject PatternHole()
        {
            GameObject hole = Prefab("PatternHole");
            hole.Add<PatternIndex>();
            Box("HoleRim", hole.transform, Vector3.zero, new Vector3(2.2f, 0.02f, 2.2f), false);
            return hole;
        }
    }
}
