/*
 * Plays level 8's domino run and level 9's bridge, then checks how both vary from load to load.
 * Notes collects played note names from log lines after a given index. A test records
 * Engine.Lines.Count at one moment and later compares only what was played since. The last test
 * walks four reload cycles to check static choices that outlive a level load.
 */
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class DominoBridgeTests
    {
        static string[] Notes(int from)
        {
            // For each log line after index from that contains "sound: note", it takes the six
            // characters starting at "note". For example, "sound: note03" yields "note03".
            return Engine.Lines.Skip(from).Where(l => l.Contains("sound: note")).Select(l => l.Substring(l.IndexOf("note"), 6)).ToArray();
        }

        [Fact]
        public void PlacedDominoesAreKnockedOverAndFallInARowPlayingTheNotesInOrder()
        {
            Game game = Run.InLevel(8);
            game.Wait(4.5f);
            // Drags DragDomino#1 to #3 into DominoHole#1 to #3 in turn. The three placements are
            // expected to play note03, note05 and note07.
            for (int i = 1; i <= 3; i++) game.Drag("DragDomino#" + i, "DominoHole#" + i);
            var domino = (GameControllerDomino)Object.FindObjectOfType(typeof(GameControllerDomino));
            Assert.Equal(new[] { "note03", "note05", "note07" }, Notes(0));
            // Each placed domino carries a Shadow child, while no hole has one.
            Assert.All(domino.dragShapes, d => Assert.NotNull(d.transform.Find("Shadow")));
            Assert.All(Engine.SceneObjects().Where(g => g.name == "DominoHole"), h => Assert.Null(h.transform.Find("Shadow")));
            // Marks where the knock-over begins, so the later Notes call sees only the notes of
            // the fall.
            int knock = Engine.Lines.Count;
            // Before the fall, every domino stands exactly upright.
            Assert.True(domino.allShapes.All(d => d.transform.up == Vector3.up));

            game.Wait(2.6f);
            Assert.True(Run.Logged("anim Caterpillar: HitTheBall"));
            // After the caterpillar's hit, at least one domino rigidbody is moving.
            Assert.Contains(domino.allDominoShpaesRigidbodies, r => r.velocity.sqrMagnitude > 0);
            game.Wait(1.5f);
            // The fall plays note01 to note08 in order. Single digits are enough because the range
            // stops at 8.
            Assert.Equal(Enumerable.Range(1, 8).Select(i => "note0" + i), Notes(knock));
            // Each fallen domino lies more than 80 degrees from upright, and its shadow renderer
            // is off.
            Assert.All(domino.allShapes, d => Assert.True(Vector3.Angle(d.transform.up, Vector3.up) > 80));
            Assert.All(domino.allShapes, d => Assert.False(d.GetComponentInChildren<DominoShadow>().GetComponent<Renderer>().enabled));
            Assert.Equal("Sitting", CaterpillarAI.currentActivity);
            game.Wait(1);
            Assert.Same(Camera.main.transform, domino.caterpillarScript.objectOfInterest);
            // Level 8 is still loaded here, and level 9 is loaded 2.5 seconds later.
            Assert.Equal(8, Application.loadedLevel);
            game.Wait(2.5f);
            Assert.Equal(9, Application.loadedLevel);
        }

        [Fact]
        public void FilledBridgeIsCrossedAndTheFruitEaten()
        {
            Game game = Run.InLevel(9);
            game.Wait(4.5f);
            GameObject fruit = GameObject.FindGameObjectWithTag("Food");
            Assert.Equal(new Vector3(9, 0, 0), fruit.transform.position);
            // The square plank dropped on the circle hole must be back at its start a second
            // later.
            game.Drag("SquarePlank", "CircleBridgeHole");
            game.Wait(1);
            Assert.Equal(new Vector3(-4, 0.15f, -5), Run.Find("SquarePlank").transform.position);
            Vector2 plank = Game.ScreenPoint(Run.Find("SquarePlank")), circle = Game.ScreenPoint(Run.Find("CircleBridgeHole"));
            // The system cancels the touch; then the finger lifts as two untracked touches, listed first, land: the plank goes back each time.
            foreach (Touch[] end in new[] { new[] { Run.Finger(0, circle, TouchPhase.Canceled) }, new[] { Run.Finger(2, plank, TouchPhase.Began), Run.Finger(3, plank, TouchPhase.Began), Run.Finger(0, circle, TouchPhase.Ended) } })
            {
                // Each case starts a fresh press on the plank and moves it over the circle hole.
                // The trailing empty Touches call runs a frame with no touches at all.
                Run.Touches(game, Run.Finger(0, plank, TouchPhase.Began));
                Run.Touches(game, Run.Finger(0, circle, TouchPhase.Moved));
                Run.Touches(game, end);
                Run.Touches(game);
                game.Wait(1);
                Assert.Equal(new Vector3(-4, 0.15f, -5), Run.Find("SquarePlank").transform.position);
            }
            foreach (string shape in new[] { "Square", "Circle", "Triangle" })
            {
                game.Drag(shape + "Plank", shape + "BridgeHole");
                Vector3 hole = Run.Find(shape + "BridgeHole").transform.position;
                // A placed plank rests 0.143 below its hole, checked to three decimals.
                Assert.Equal(hole.y - 0.143f, Run.Find(shape + "Plank").transform.position.y, 3);
                // For each placed plank, an active, unparented Shadow object appears at the hole's
                // x.
                Assert.Contains(Engine.SceneObjects(), g => g.name == "Shadow" && g.activeSelf && g.transform.parent == null && g.transform.position.x == hole.x);
            }
            GameObject caterpillar = GameObject.FindGameObjectWithTag("Caterpillar");
            CaterpillarBody body = caterpillar.GetComponent<CaterpillarBody>();
            bool onWaypoint = false, swallowed = false, squeezed = false, wiggled = false;
            // Watches 520 frames. It notes whether the caterpillar stood exactly on the left
            // platform waypoint and, once Eat is logged, whether the fruit turned away from
            // (0,270,0) and whether a segment swelled or thinned.
            for (int f = 0; f < 520; f++)
            {
                game.Frames(1);
                onWaypoint |= caterpillar.transform.position == Run.Find("WaypointPlattformLeft").transform.position;
                if (!Run.Logged("anim Caterpillar: Eat")) continue;
                wiggled |= fruit.transform.eulerAngles != new Vector3(0, 270, 0);
                for (int i = 0; i < 5; i++)
                {
                    // Segment i rests at weight * weightCurve[i] + 1. It counts as swollen above
                    // rest + 0.05, and as squeezed below rest - 0.1 only within holeSqrLength (a
                    // squared distance) of the fruit. For example, weight 0.5 and curve 0.4 give
                    // rest 1.2, swollen above 1.25 and squeezed below 1.1.
                    float rest = body.weight * body.weightCurve[i] + 1, x = body.segments[i].localScale.x;
                    swallowed |= x > rest + 0.05f;
                    squeezed |= x < rest - 0.1f && (body.segments[i].position - fruit.transform.position).sqrMagnitude < body.holeSqrLength;
                }
                // At exactly frame 360, the left ear's first link must match a fixed local
                // rotation within 0.1.
                if (f == 360) Assert.True((body.earChainL[0].localEulerAngles - new Vector3(291, 332, 29.7f)).magnitude < 0.1f);
            }
            Assert.True(onWaypoint && swallowed && squeezed && wiggled);
            Assert.True(Run.Logged("sound: munching [Caterpillar]"));
            // The eaten fruit shows a mesh whose name ends in WithHole, and its alpha has dropped
            // to 0.9 or below.
            Assert.EndsWith("WithHole", fruit.GetComponent<MeshFilter>().sharedMesh.name);
            Assert.InRange(fruit.GetComponent<Renderer>().material.color.a, 0f, 0.9f);
            Assert.InRange(caterpillar.transform.position.x, 11f, 11.4f);
            // The fruit is destroyed within 0.6 seconds while level 9 is still loaded; level 10
            // follows within another 0.5 seconds.
            game.Wait(0.6f);
            Assert.True(fruit == null);
            Assert.Equal(9, Application.loadedLevel);
            game.Wait(0.5f);
            Assert.Equal(10, Application.loadedLevel);
        }

        [Fact]
        public void DominoColourStepsAndBridgeMeshCyclesAcrossReloads()
        {
            Game game = Run.InLevel(8);
            string Colour() { return Run.Find("Domino").GetComponent<Renderer>().material.mainTexture.name; }
            string Deck() { return Run.Find("BridgeDeck").GetComponent<MeshFilter>().sharedMesh.name; }
            // colorIndex is static, so it survives level loads. The texture name is one-based:
            // index 0 gives dominoColor1.
            int first = GameControllerDomino.colorIndex;
            Assert.Equal("dominoColor" + (first + 1), Colour());
            Assert.Equal(Colour(), Run.Find("DragDomino").GetComponent<Renderer>().material.mainTexture.name);
            var decks = new System.Collections.Generic.List<int>();
            for (int i = 1; i <= 4; i++)
            {
                Application.LoadLevel(9);
                game.Frames(2);
                // The rail uses the same mesh as the deck: its mesh name is the deck's name with
                // BridgeDeck replaced by BridgeRailNear.
                Assert.Equal(Deck().Replace("BridgeDeck", "BridgeRailNear"), Run.Find("BridgeRailNear").GetComponent<MeshFilter>().sharedMesh.name);
                // Substring(10) drops the ten letters of "BridgeDeck" and leaves the one-based
                // number, so BridgeDeck2 becomes index 1.
                decks.Add(int.Parse(Deck().Substring(10)) - 1);
                Application.LoadLevel(8);
                game.Frames(2);
                // Each return to level 8 advances the colour by one of four. With first = 3, after
                // one reload (3 + 1) % 4 + 1 = 1, giving dominoColor1.
                Assert.Equal("dominoColor" + ((first + i) % 4 + 1), Colour());
            }
            // The deck cycles through three meshes, so from decks[0] = 2 the next two loads give 0
            // and 1.
            Assert.Equal((decks[0] + 1) % 3, decks[1]);
            Assert.Equal((decks[0] + 2) % 3, decks[2]);
            // Exactly two logged lines report randomMeshIndex before as -1.
            Assert.Equal(2, Engine.Lines.Count(l => l.Contains("randomMeshIndex before: -1")));
        }
    }
}
