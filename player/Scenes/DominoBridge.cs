/*
 * Builds level 8, the domino row, and level 9, the bridge. Each adds its controller to the level's
 * controller object and fills its fields with objects made here. DominoPiece and DominoShadowOf
 * make the standing dominoes and their floor shadows. Fruit makes the fruit with a raised body, a
 * second mesh for its eaten state, and a cloth.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Player.Kit;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Width, height and depth of a domino before its turn; half the height puts its centre so
        /// the base rests on the floor.
        /// </summary>
        static readonly Vector3 dominoSize = new Vector3(1.4f, 2.4f, 0.35f);

        /// <summary>A standing domino (its thin side along the row), kinematic until the knock, with its note and shadow.</summary>
        static GameObject DominoPiece(string name, Vector3 position, bool shadow)
        {
            GameObject d = Box(name, null, position, dominoSize);
            // Turned 90 degrees about y so the thin side runs along the x row.
            d.transform.eulerAngles = new Vector3(0, 90, 0);
            Rigidbody rb = d.Add<Rigidbody>();
            // Kinematic, so the pieces stand still until something makes them dynamic.
            rb.isKinematic = true;
            rb.mass = 5;
            rb.drag = 5;
            rb.maxAngularVelocity = 3;
            d.Add<DominoSound>();
            if (shadow) DominoShadowOf(d.transform);
            return d;
        }

        static GameObject DominoShadowOf(Transform parent)
        {
            // Local y 0.01 - 1.2 = -1.19 under a centre at height 1.2 puts the shadow 0.01 above
            // the floor.
            GameObject s = Box("Shadow", parent, new Vector3(0, 0.01f - dominoSize.y / 2, 0), new Vector3(1.8f, 0.01f, 0.9f), false);
            s.Add<DominoShadow>();
            return s;
        }

        /// <summary>Level 8: a row of eight dominoes with three gaps; the missing ones stand in front to be dragged in.</summary>
        static void Domino(Level l)
        {
            GameControllerDomino game = l.controller.Add<GameControllerDomino>();
            game.caterpillarScript = l.caterpillarAI;
            game.textures = Texes("dominoColor", 4);
            // Row indexes left empty for dragged pieces.
            int[] gaps = { 2, 4, 6 };
            var all = new List<GameObject>();
            var holes = new List<GameObject>();
            var drags = new List<GameObject>();
            float y = dominoSize.y / 2;
            for (int i = 0; i < 8; i++)
            {
                // The row runs from x -5 to 9 in steps of 2, at z 2.
                Vector3 p = new Vector3(-5 + 2 * i, y, 2);
                if (!gaps.Contains(i)) { all.Add(DominoPiece("Domino", p, true)); continue; }
                GameObject hole = Obj("DominoHole", null, p);
                hole.transform.eulerAngles = new Vector3(0, 90, 0);
                // The hole's shadow starts hidden.
                DominoShadowOf(hole.transform).Inactive();
                holes.Add(hole);
                // Loose pieces stand in front at z -4, at x -3, 0.5 and 4 as the count grows.
                GameObject drag = DominoPiece("DragDomino", new Vector3(-3 + 3.5f * drags.Count, y, -4), false);
                drags.Add(drag);
                // The loose piece goes into all at its gap's index, so all keeps its 8 pieces in
                // row order, left to right.
                all.Add(drag);
            }
            foreach (GameObject drag in drags)
            {
                DragObject d = drag.Add<DragObject>();
                d.draggingEulerAngles = new Vector3(0, 90, 0);
                // Each loose piece may snap into and fits any of the three holes; each gets its
                // own list copies.
                d.availableSnapPoints = new List<GameObject>(holes);
                d.fittingSnapPoints = new List<GameObject>(holes);
            }
            game.allShapes = all.ToArray();
            game.dragShapes = drags.ToArray();
            game.allDominoShpaesRigidbodies = all.Select(d => d.GetComponent<Rigidbody>()).ToArray();
            // A point on the floor 3.5 units left of the first domino, at x -8.5.
            game.firstShape = Obj("KnockSpot", null, all[0].transform.position + new Vector3(-3.5f, -y, 0)).transform;
        }

        /// <summary>Level 9: a bridge with three holes over a stream, one shape for each, and a fruit on its cloth across it.</summary>
        static void Bridge(Level l)
        {
            GameControllerBridge game = l.controller.Add<GameControllerBridge>();
            game.caterpillarScript = l.caterpillarAI;
            Box("Stream", null, new Vector3(1, 0.01f, 0), new Vector3(8, 0.02f, 30), false);
            // Deck and two rails, each with a three-mesh MeshSwitch whose meshes are named after
            // the part plus 1 to 3.
            foreach (var (name, z, size) in new[] { ("BridgeDeck", 0f, new Vector3(10, 0.3f, 2.4f)), ("BridgeRailNear", -1.3f, new Vector3(10, 1, 0.2f)), ("BridgeRailFar", 1.3f, new Vector3(10, 1, 0.2f)) })
            {
                // Half the height up, so each part rests on the floor.
                GameObject part = Box(name, null, new Vector3(1, size.y / 2, z), size, false);
                MeshSwitch ms = part.Add<MeshSwitch>();
                ms.meshes = Enumerable.Range(1, 3).Select(i => { Mesh m = Cube(size); m.name = name + i; return m; }).ToArray();
                ms.textures = Texes(name, 3);
            }
            Obj("WaypointPlattformLeft", null, new Vector3(-5, 0, 0));
            string[] names = { "Square", "Circle", "Triangle" };
            var holes = new List<GameObject>();
            var shapes = new List<GameObject>();
            for (int i = 0; i < names.Length; i++)
            {
                // Holes sit on the deck top (0.3) at x -1.5, 1 and 3.5.
                holes.Add(Obj(names[i] + "BridgeHole", null, new Vector3(-1.5f + 2.5f * i, 0.3f, 0)));
                // Planks lie in front at z -5, at x -4, -0.5 and 3.
                GameObject shape = Box(names[i] + "Plank", null, new Vector3(-4 + 3.5f * i, 0.15f, -5), new Vector3(1.8f, 0.3f, 1.8f));
                Box("Shadow", shape.transform, new Vector3(0, -0.14f, 0), new Vector3(2, 0.01f, 2), false).Inactive();
                shapes.Add(shape);
            }
            for (int i = 0; i < shapes.Count; i++)
            {
                DragObject d = shapes[i].Add<DragObject>();
                d.availableSnapPoints = new List<GameObject>(holes);
                // A plank can be dropped on any hole but fits only the one with the same index.
                d.fittingSnapPoints = new List<GameObject> { holes[i] };
            }
            game.dragShapes = game.allShapes = shapes.ToArray();
            game.fruitPos = Obj("FruitPos", null, new Vector3(9, 0, 0)).transform;
            game.fruitPrefabs = new[] { "Apple", "Pear" }.Select(Fruit).ToArray();
            // The markers on the floor between which dropFruitBetweenRestrictions lays a fruit.
            Transform[] line = { Obj("FruitLineLeft", null, new Vector3(-11, 0, -3)).transform, Obj("FruitLineRight", null, new Vector3(-5, 0, -1)).transform };
            // Both fruits share the same two markers.
            foreach (GameObject fruit in game.fruitPrefabs) fruit.GetComponent<Food>().restrictions = line;
        }

        /// <summary>A fruit on its cloth (from -2.305 to 2.15 along its forward), facing along the bridge; its pivot on the floor, as the drops place it.</summary>
        static GameObject Fruit(string name)
        {
            GameObject fruit = Prefab(name);
            fruit.transform.eulerAngles = new Vector3(0, 270, 0);
            Vector3 size = new Vector3(1.2f, 1.2f, 1.2f), up = new Vector3(0, 0.6f, 0);
            // Raises a cube so its bottom sits at the pivot, and recalculates the bounds to
            // follow.
            Mesh Body(string mesh) { Mesh m = Cube(size); m.vertices = m.vertices.Select(v => v + up).ToArray(); m.RecalculateBounds(); m.name = mesh; return m; }
            Shape(fruit, size).GetComponent<MeshFilter>().sharedMesh = Body(name);
            // The collider is raised to match the body mesh.
            fruit.GetComponent<BoxCollider>().center = up;
            Food food = fruit.Add<Food>();
            food.meshRenderer = fruit.GetComponent<Renderer>();
            food.meshRenderer.sharedMaterial.mainTexture = Tex(name);
            // Same geometry as the body, but a separate mesh with its own name.
            food.meshWithHole = Body(name + "WithHole");
            food.foodTransform = fruit.transform;
            Box("Cloth", fruit.transform, new Vector3(0, 0.005f, -0.0775f), new Vector3(2.5f, 0.01f, 4.455f), false);
            fruit.Add<NavMeshObstacle>(); // on the fruit itself: the drops to the floor look for it there, eat looks there first
            return fruit;
        }
    }
}
