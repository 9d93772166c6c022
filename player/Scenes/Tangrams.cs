using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Player.Kit;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Level 2: the seven pieces of a square tangram (side 6) on the left, its silhouette of holes on the
        /// right. A piece fits every hole of its kind; each one placed gives a balloon, the last flies up.
        /// </summary>
        static void Tangrams(Level l)
        {
            ShapeView(l);
            GameControllerTangrams game = l.controller.Add<GameControllerTangrams>();
            game.caterpillarScript = l.caterpillarAI;
            game.reward = Reward.Balloon;
            game.shapes = new List<GameObject>();
            game.holes = new List<GameObject>();
            // kind, size, hole centre (u, v) in a square of side 4 scaled by 1.5, and the hole's turn
            var pieces = new (string kind, Vector3 size, float u, float v, float turn)[]
            {
                ("BigTriangle", new Vector3(4.2f, 0.3f, 2.1f), 2f, 0.67f, 0),
                ("BigTriangle", new Vector3(4.2f, 0.3f, 2.1f), 0.67f, 2f, 90),
                ("MediumTriangle", new Vector3(3f, 0.3f, 1.5f), 3.33f, 3.33f, 225),
                ("SmallTriangle", new Vector3(2.1f, 0.3f, 1f), 3.67f, 1f, 270),
                ("SmallTriangle", new Vector3(2.1f, 0.3f, 1f), 2f, 2.67f, 180),
                ("Square", new Vector3(2.1f, 0.3f, 2.1f), 3f, 2f, 45),
                ("Parallelogram", new Vector3(3.2f, 0.3f, 1f), 1.5f, 3.5f, 0),
            };
            for (int i = 0; i < pieces.Length; i++)
            {
                var p = pieces[i];
                string n = pieces.Count(q => q.kind == p.kind) > 1 ? "" + (pieces.Take(i).Count(q => q.kind == p.kind) + 1) : "";
                GameObject hole = Obj(p.kind + "Hole" + n, null, new Vector3(3 + 1.5f * p.u, 0, -3 + 1.5f * p.v));
                hole.transform.eulerAngles = new Vector3(0, p.turn, 0);
                Box("Edge", hole.transform, Vector3.zero, new Vector3(p.size.x, 0.05f, p.size.z), false);
                game.holes.Add(hole);
                GameObject shape = Lifted(Draggable(Obj(p.kind + n, null, new Vector3(-3.5f + 2.5f * (i % 3), 0.15f, -3.5f + 3f * (i / 3))), p.size));
                shape.transform.eulerAngles = new Vector3(0, 30 * i + 60, 0);
                game.shapes.Add(shape);
            }
            foreach (GameObject shape in game.shapes)
            {
                DragObject drag = shape.GetComponent<DragObject>();
                string kind = shape.name.TrimEnd('1', '2');
                drag.availableSnapPoints = game.holes.Where(h => h.name.StartsWith(kind + "Hole")).ToList();
                drag.fittingSnapPoints = drag.availableSnapPoints.ToList();
            }
        }
    }
}
