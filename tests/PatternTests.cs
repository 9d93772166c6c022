/*
 * Plays the pattern levels by dragging pieces into holes and checks the ending. A wrong piece
 * swings back, filling every hole ends the level with input off, the caterpillar eats out of the
 * last item and the next level loads. Colour levels are read through Tile, which turns a disk's
 * texture offset into a cell of a 3×3 atlas, so patterns and colours can be compared without
 * looking at the art. The helpers find the level's controller by tag and drag between screen
 * points, the way a finger would.
 */
using System;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class PatternTests
    {
        /// <summary>
        /// Looked up by the GameController tag on every call, so each level load gets that level's
        /// controller.
        /// </summary>
        static T Controller<T>() where T : Component { return GameObject.FindWithTag("GameController").GetComponent<T>(); }

        /// <summary>
        /// A piece fits a hole only if the hole is in its DragObject's fittingSnapPoints.
        /// </summary>
        static bool Fits(GameObject piece, GameObject hole) { return piece.GetComponent<DragObject>().fittingSnapPoints.Contains(hole); }

        static void Drag(Game game, GameObject piece, GameObject hole) { game.Drag(Game.ScreenPoint(piece), Game.ScreenPoint(hole)); }

        /// <summary>Drags a loose piece that fits into each hole, left to right.</summary>
        static void Fill(Game game, GameObject[] holes)
        {
            // A piece counts as loose while its z is below −5, the same test the later checks use
            // for leftover pieces. First throws if no loose piece fits a hole, which fails the
            // test.
            foreach (GameObject hole in holes)
                Drag(game, UnityEngine.Object.FindObjectsOfType<DragObject>().Select(d => d.gameObject).First(p => p.transform.position.z < -5 && Fits(p, hole)), hole);
        }

        /// <summary>The disk's tile in the 3x3 texture: (pattern, colour).</summary>
        static (int pattern, int colour) Tile(GameObject disk)
        {
            // Offsets step by 0.333 per atlas cell, so an x of 0.666 gives 0.666 / 0.333 = 2,
            // column 2. The assert demands that the offset sit exactly on a cell, so an offset
            // between cells fails here rather than being rounded to a neighbour.
            Vector2 o = disk.GetComponent<Renderer>().material.mainTextureOffset;
            (int x, int y) t = ((int)Math.Round(o.x / 0.333f), (int)Math.Round(o.y / 0.333f));
            Assert.Equal(new Vector2(t.x, t.y) * 0.333f, o);
            return t;
        }

        [Fact]
        public void PatternPiecesFillTheRowAndTheCaterpillarEatsOutOfTheLastItemWithInputOff()
        {
            Game game = Run.InLevel(3);
            game.Wait(4);
            GameControllerPatterns gc = Controller<GameControllerPatterns>();
            // Three holes and four pieces, so one piece is left over once the row is full.
            Assert.Equal(new[] { 3, 4 }, new[] { gc.holes.Length, gc.draggingItems.Length });
            GameObject wrong = gc.draggingItems.First(p => !Fits(p, gc.holes[0]));
            Vector3 home = wrong.transform.position;
            // A piece that does not fit the first hole returns to where it started, and the hole
            // stays active.
            Drag(game, wrong, gc.holes[0]);
            game.Wait(2);
            Assert.Equal(home, wrong.transform.position);
            Assert.True(gc.holes[0].activeSelf);

            Fill(game, gc.holes);
            GameObject last = gc.items.Last();
            // Filled holes are switched off; the last item ends on the third hole, turned to 315°
            // about y.
            Assert.All(gc.holes, h => Assert.False(h.activeSelf));
            Assert.Equal(gc.holes[2].transform.position, last.transform.position);
            Assert.Equal(315f, last.transform.eulerAngles.y, 1);

            // input stays off on the main camera through the ending
            Assert.False(TapAndSwipeController.inputEnabled);
            // Single requires exactly one of the four pieces to still be loose. Dragging it now
            // leaves it where it is because input is off.
            GameObject leftover = gc.draggingItems.Single(p => p.transform.position.z < -5);
            home = leftover.transform.position;
            game.Drag(Game.ScreenPoint(leftover), new Vector2(512, 300));
            Assert.Equal(home, leftover.transform.position);

            // About three seconds on, the camera is at size 5 over the last item. The item's mesh
            // has been swapped for its meshWithHole, and the caterpillar plays EatOut with its
            // body hidden for a second.
            game.Wait(2.95f);
            Assert.Equal(5f, Camera.main.orthographicSize);
            Assert.Equal(last.transform.position.x, Camera.main.transform.position.x, 3);
            Assert.Same(last.GetComponent<MeshWithHoleHolder>().meshWithHole, last.GetComponent<MeshFilter>().sharedMesh);
            Assert.True(GameObject.FindWithTag("Caterpillar").GetComponent<Animation>().IsPlaying("EatOut"));
            Renderer body = Run.Find("Cat_Body").GetComponent<Renderer>();
            Assert.False(body.enabled);
            game.Wait(1);
            Assert.True(body.enabled);
            Assert.False(TapAndSwipeController.inputEnabled);
            game.Wait(4);
            // Input stays off to the end and level 4 loads. The log shows no missing receiver for
            // the enableInput message.
            Assert.Equal(4, Application.loadedLevel);
            Assert.False(Run.Logged("enableInput has no receiver"));
        }

        [Fact]
        public void ColourDisksFillTheRowAndOneIsKnockedOverWhilePatternModeKeepsOneNewColour()
        {
            Game game = Run.InLevel(14);
            GameControllerPatternsColor pc = Controller<GameControllerPatternsColor>();
            // Level 14 draws every disk in one colour, and its first four items show two patterns.
            int colour = Tile(pc.items[0]).colour;
            Assert.All(pc.items.Where(d => d != null).Concat(pc.draggingItems), d => Assert.Equal(colour, Tile(d).colour));
            Assert.Equal(2, pc.items.Take(4).Select(d => Tile(d).pattern).Distinct().Count());
            // Each of six reloads of level 14 must give a colour different from the one before.
            // Random is seeded once in Run.Start, so the sequence repeats from run to run.
            for (int load = 0; load < 6; load++)
            {
                Application.LoadLevel(14);
                game.Frames(2);
                int next = Tile(Controller<GameControllerPatternsColor>().items[0]).colour;
                Assert.NotEqual(colour, next);
                colour = next;
            }

            Application.LoadLevel(4);
            game.Wait(4);
            pc = Controller<GameControllerPatternsColor>();
            // Level 4 is pattern mode: its first three items show three different tiles.
            Assert.Equal(3, pc.items.Take(3).Select(Tile).Distinct().Count());
            Fill(game, pc.holes);
            Assert.False(TapAndSwipeController.inputEnabled);
            game.Wait(3.5f);
            // After filling, exactly one disk has a non-kinematic rigidbody: the knocked one. Its
            // collider is on, its dynamic shadow is off, and it is tipped more than 45° from
            // upright.
            GameObject knocked = pc.items.Single(d => !d.GetComponent<Rigidbody>().isKinematic);
            Assert.True(knocked.GetComponent<Collider>().enabled);
            Assert.False(knocked.GetComponent<DragObject>().dynamicShadow.activeSelf);
            Assert.True(Vector3.Angle(knocked.transform.up, Vector3.up) > 45);
            Assert.True(Run.Logged("anim Caterpillar: HitTheBall"));
            game.Wait(3);
            Assert.Equal(5, Application.loadedLevel);
        }

        [Fact]
        public void APieceFitsOnlyHolesOfItsPatternIndexAndATakenHoleSendsItBack()
        {
            Game game = Run.InLevel(4);
            GameControllerPatternsColor pc = Controller<GameControllerPatternsColor>();
            foreach (GameObject disk in pc.draggingItems)
                foreach (GameObject hole in pc.holes)
                    Assert.Equal(Tile(disk) == Tile(pc.items[pc.fullPattern.IndexOf(hole.GetComponent<PatternIndex>().patternIndex)]), Fits(disk, hole));

            Application.LoadLevel(3);
            game.Wait(4);
            GameControllerPatterns gc = Controller<GameControllerPatterns>();
            foreach (GameObject piece in gc.draggingItems)
            {
                // A piece's pool index comes from its clone name. It fits only the holes with that
                // patternIndex, yet every hole stays available to it.
                int index = gc.itemsPrefabsPool.FindIndex(p => p.name + "(Clone)" == piece.name);
                Assert.Equal(gc.holes.Where(h => h.GetComponent<PatternIndex>().patternIndex == index), piece.GetComponent<DragObject>().fittingSnapPoints);
                Assert.Equal(gc.holes, piece.GetComponent<DragObject>().availableSnapPoints);
            }
            Fill(game, gc.holes.Take(1).ToArray());
            // items[3] is captured before and must be the same object afterwards, so a taken hole
            // keeps its piece.
            GameObject first = gc.items[3], other = gc.draggingItems.First(p => p.transform.position.z < -5);
            Vector3 home = other.transform.position;
            other.transform.position = gc.holes[0].transform.position;
            // shapePutToHole is sent straight to the controller, as a drop would send it, with the
            // other piece already moved onto the taken hole. The piece must go back home.
            GameObject.FindWithTag("GameController").SendMessage("shapePutToHole", new ShapeAndHole(other, gc.holes[0]));
            game.Wait(2);
            Assert.Equal(home, other.transform.position);
            Assert.Same(first, gc.items[3]);
        }
    }
}
