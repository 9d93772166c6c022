/*
 * Plays the shape levels with synthetic touches and checks what the player sees: hints on level 1,
 * the endings of levels 1, 13 and 2, and the drag rules of DragObject. Hold and Release build a
 * drag frame by frame through Input.SetTouches, so a test can stop mid-drag and inspect the held
 * shape, its shadows and the caterpillar's attention. Place does a whole drag in one call.
 * Positions are compared by distance within small tolerances.
 */
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    /// <summary>The shape levels (Basics 1 and 13, Tangrams 2) and the drag rules every level shares.</summary>
    public class ShapeTests
    {
        /// <summary>
        /// A complete drag from the shape's screen point to the hole's.
        /// </summary>
        static void Place(Game game, GameObject shape, GameObject hole) { game.Drag(Game.ScreenPoint(shape), Game.ScreenPoint(hole)); }

        /// <summary>
        /// One finger, id 0, kept in the given phase for the given number of frames, for example
        /// Stationary for 20 frames.
        /// </summary>
        static void Touch(Game game, Vector2 p, TouchPhase phase, int frames = 1)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = p, phase = phase });
            game.Frames(frames);
        }

        /// <summary>Puts a finger on the shape and moves it to <paramref name="to"/>, still held.</summary>
        static void Hold(Game game, GameObject shape, Vector2 to)
        {
            // Twenty Moved steps along the straight line from shape to target, then 20 stationary
            // frames at the target before any check reads the shape.
            Vector2 from = Game.ScreenPoint(shape);
            Touch(game, from, TouchPhase.Began);
            for (int i = 1; i <= 20; i++) Touch(game, Vector2.Lerp(from, to, i / 20f), TouchPhase.Moved);
            Touch(game, to, TouchPhase.Stationary, 20);
        }

        /// <summary>
        /// Ended for one frame, then no touches at all for one more, as a device stops reporting a
        /// lifted finger.
        /// </summary>
        static void Release(Game game, Vector2 at)
        {
            Touch(game, at, TouchPhase.Ended);
            Input.SetTouches();
            game.Frames(1);
        }

        /// <summary>
        /// Plain world distance, compared against a tolerance by each caller.
        /// </summary>
        static float Near(Vector3 a, Vector3 b) { return Vector3.Distance(a, b); }

        [Fact]
        public void Level1HintsTheFirstShapeThenTheTrapdoorTakesTheCaterpillarToLevel2()
        {
            Game game = Run.InLevel(1);
            // Just after the splash the camera is still left of the scene. Within 15 s it reaches
            // x 0 and the hint hand and at least one dot are in view.
            Assert.True(Camera.main.transform.position.x < -5, "pans in from the left");
            GameControllerBasics gc = Object.FindObjectOfType<GameControllerBasics>();
            Assert.Equal(3, gc.holes.Count);
            var pairs = gc.shapes.Zip(gc.holes, (s, h) => (s, h)).ToList();
            Transform hand = HintsEngine.Instance.handIconTransform;
            game.Wait(15);
            Assert.Equal(0, Camera.main.transform.position.x);
            Assert.True(hand.position.y > -40 && hand.position.z > -100, "hand shown");
            Assert.Contains(HintsEngine.Instance.dotPool, d => d.transform.position.z > -100);
            game.Wait(5);
            Assert.True(Run.Logged("End Of HINT"));
            // Five seconds later the hint has ended and the hand is parked at z −9999.
            Assert.Equal(-9999, hand.position.z);

            // A placed shape settles 0.2 below its hole and plays a note. The following 16 s bring
            // no second hint, so End Of HINT is logged exactly once.
            Place(game, pairs[0].s, pairs[0].h);
            Assert.True(Near(pairs[0].s.transform.position, pairs[0].h.transform.position + Vector3.down * 0.2f) < 0.01f);
            Assert.True(Run.Logged("sound: note"));
            game.Wait(16);
            Assert.Single(Engine.Lines, l => l.Contains("End Of HINT"));

            Place(game, pairs[1].s, pairs[1].h);
            Place(game, pairs[2].s, pairs[2].h);
            // With all three shapes placed, a lid appears, the last shape drops below −2.5 and the
            // trapdoor sounds. The caterpillar then exits downwards, and level 2 loads about 12 s
            // after the last drop.
            game.Wait(3);
            Assert.NotNull(Run.Find("Lid(Clone)"));
            Assert.True(pairs[2].s.transform.position.y < -2.5f);
            Assert.True(Run.Logged("sound: trapdoor"));
            game.Wait(6);
            Assert.Equal("ExitingLevel", CaterpillarAI.currentActivity);
            Assert.True(GameObject.FindWithTag("Caterpillar").transform.position.y < -2);
            game.Wait(3);
            Assert.Equal(2, Application.loadedLevel);
        }

        [Fact]
        public void Level13GivesABalloonAHoleAndTheCaterpillarFliesOff()
        {
            Game game = Run.InLevel(13);
            GameControllerBasics gc = Object.FindObjectOfType<GameControllerBasics>();
            // Seven shapes for five holes; the two with no fitting point fit nowhere.
            Assert.Equal(5, gc.holes.Count);
            Assert.Equal(7, gc.shapes.Count);
            Assert.Equal(2, gc.shapes.Count(s => s.GetComponent<DragObject>().fittingSnapPoints.Count == 0));
            // The first five shapes match the holes in order. The holes are copied before zipping
            // because placing removes each hole from gc.holes, as the empty check then shows.
            foreach (var (s, h) in gc.shapes.Take(5).Zip(gc.holes.ToList(), (s, h) => (s, h)).ToList()) Place(game, s, h);
            Assert.Empty(gc.holes);
            game.Wait(4);
            // The camera moves to endSeqCamPos and five balloons appear. The caterpillar rises
            // above 3 within 5 s, and level 14 loads 4 s later.
            Assert.Equal(gc.endSeqCamPos, Camera.main.transform.position);
            Assert.Equal(5, Object.FindObjectsOfType(typeof(Balloon)).Length);
            Transform caterpillar = GameObject.FindWithTag("Caterpillar").transform;
            game.Wait(5);
            Assert.True(caterpillar.position.y > 3);
            game.Wait(4);
            Assert.Equal(14, Application.loadedLevel);
        }

        [Fact]
        public void TangramPiecesFillTheirHolesForABalloonEachThenFlyToLevel3()
        {
            Game game = Run.InLevel(2);
            GameControllerTangrams gc = Object.FindObjectOfType<GameControllerTangrams>();
            GameObject big1 = Run.Find("BigTriangle1"), big2 = Run.Find("BigTriangle2"), hole = Run.Find("BigTriangleHole2");
            Assert.Contains(hole, big2.GetComponent<DragObject>().availableSnapPoints);
            // Big triangle 1 may take BigTriangle2's hole. Once it does, the hole leaves big
            // triangle 2's available points, and the piece turns to the hole's rotation.
            Place(game, big1, hole);
            Assert.DoesNotContain(hole, big2.GetComponent<DragObject>().availableSnapPoints);
            Assert.True(Quaternion.Angle(big1.transform.rotation, hole.transform.rotation) < 1);
            Assert.Equal(6, gc.holes.Count);
            game.Wait(1.5f);
            Balloon balloon = (Balloon)Object.FindObjectOfType(typeof(Balloon));
            // 1.5 s later the balloon is at full scale and has risen more than 1.5 above its base.
            Assert.Equal(Vector3.one, balloon.balloonTransform.localScale);
            Assert.True(balloon.balloonTransform.position.y > balloon.transform.position.y + 1.5f);

            // The shapes are copied before placing. Each remaining piece goes to the first point
            // still available to it.
            foreach (GameObject shape in gc.shapes.Where(s => s != big1).ToList())
                Place(game, shape, shape.GetComponent<DragObject>().availableSnapPoints[0]);
            Assert.Empty(gc.holes);
            // Seven balloons, one per piece, and level 3 loads 9 s later.
            Assert.Equal(7, Object.FindObjectsOfType(typeof(Balloon)).Length);
            game.Wait(9);
            Assert.Equal(3, Application.loadedLevel);
        }

        [Fact]
        public void DragRulesSettleOnAFittingPointAndSwingBackOtherwise()
        {
            Game game = Run.InLevel(13);
            game.Wait(5);
            GameControllerBasics gc = Object.FindObjectOfType<GameControllerBasics>();
            CaterpillarAI caterpillar = Object.FindObjectOfType<CaterpillarAI>();
            GameObject shape = gc.shapes[0], hole = gc.holes[0];
            DragObject drag = shape.GetComponent<DragObject>();
            Vector3 start = shape.transform.position;
            Material shadow = drag.dynamicShadow.GetComponent<Renderer>().material;
            // The dynamic shadow's alpha at rest, against which the fading while lifted is
            // measured.
            float restShadow = shadow.color.a;

            // no point in reach: follows the finger, lifted, watched, then swings back
            Vector2 away = new Vector2(200, 650);
            // While held, the shape is tagged DraggedObject and sits within 2 px of the finger on
            // screen, lifted above 1. Its dynamic shadow is fainter and sits under it in x and z,
            // and the caterpillar watches it.
            Hold(game, shape, away);
            Assert.Equal("DraggedObject", shape.tag);
            Assert.True(Vector2.Distance(Camera.main.WorldToScreenPoint(shape.transform.position), away) < 2);
            Assert.True(shape.transform.position.y > 1);
            Assert.True(shadow.color.a < restShadow - 0.2f);
            Assert.Equal(new Vector2(shape.transform.position.x, shape.transform.position.z), new Vector2(drag.dynamicShadow.transform.position.x, drag.dynamicShadow.transform.position.z));
            Assert.Equal(shape.transform, caterpillar.objectOfInterest);
            // After release it swings back to its start within 1.5 s, its collider and static
            // shadow return, and the caterpillar looks away.
            Release(game, away);
            game.Wait(1.5f);
            Assert.True(Near(shape.transform.position, start) < 0.01f);
            Assert.True(shape.GetComponent<Collider>().enabled);
            Assert.True(drag.staticShadow.activeSelf);
            Assert.Null(caterpillar.objectOfInterest);

            // in reach within 13% of the screen height (100 px), or above it by extraSnapAbove of that
            Vector2 holePoint = Game.ScreenPoint(hole);
            // 110 px above the hole is out of reach, so the shape stays more than 1 away. 90 px to
            // the side is in reach, and the shape snaps onto the hole while still held. With
            // extraSnapAbove at 2, 190 px above also snaps. It is reset to 0 so the later steps
            // are unaffected.
            Hold(game, shape, holePoint + new Vector2(0, 110));
            Assert.True(Near(shape.transform.position, hole.transform.position) > 1);
            Touch(game, holePoint + new Vector2(90, 0), TouchPhase.Moved, 30);
            Assert.True(Near(shape.transform.position, hole.transform.position) < 0.05f);
            drag.extraSnapAbove = 2;
            Touch(game, holePoint + new Vector2(0, 190), TouchPhase.Moved, 30);
            Assert.True(Near(shape.transform.position, hole.transform.position) < 0.05f);
            drag.extraSnapAbove = 0;

            // held when input goes off or the app pauses: swings back
            Camera.main.SendMessage("enableInput", false);
            // With input off the held shape returns to its start, and a release and a full Place
            // while input is off leave it there.
            game.Wait(1.5f);
            Assert.True(Near(shape.transform.position, start) < 0.01f);
            Release(game, holePoint);
            Place(game, shape, hole);
            Assert.True(Near(shape.transform.position, start) < 0.01f);
            Camera.main.SendMessage("enableInput", true);
            Hold(game, shape, away);
            // OnApplicationPause(true) in the middle of a hold, with the touches cleared, also
            // sends the shape back.
            shape.SendMessage("OnApplicationPause", true);
            Input.SetTouches();
            game.Wait(1.5f);
            Assert.True(Near(shape.transform.position, start) < 0.01f);

            // a point of its shape but not its colour: snaps there, then swings back
            GameObject odd = gc.shapes.First(s => s.GetComponent<DragObject>().availableSnapPoints.Count > s.GetComponent<DragObject>().fittingSnapPoints.Count);
            Vector3 oddStart = odd.transform.position;
            Vector2 oddPoint = Game.ScreenPoint(odd.GetComponent<DragObject>().availableSnapPoints[0]);
            Hold(game, odd, oddPoint);
            Release(game, oddPoint);
            Assert.True(Near(odd.transform.position, odd.GetComponent<DragObject>().availableSnapPoints[0].transform.position) < 0.5f);
            game.Wait(1.5f);
            Assert.True(Near(odd.transform.position, oddStart) < 0.01f);
            Assert.Equal(5, gc.holes.Count);

            // fitting: settles in the hole
            Place(game, shape, hole);
            Assert.True(Near(shape.transform.position, hole.transform.position + Vector3.down * 0.2f) < 0.01f);
            Assert.DoesNotContain(hole, gc.holes);

            // under a turned parent (re-started as the train's shapes are): swings back to its own turn
            GameObject other = gc.shapes[1];
            Quaternion rest = other.transform.rotation;
            // The shape is parented under an object turned 90° about y and sent Start again. After
            // a drag it still returns to its own world rotation from before the move.
            other.transform.SetParent(new GameObject("Turned") { transform = { eulerAngles = new Vector3(0, 90, 0) } }.transform);
            other.SendMessage("Start");
            Hold(game, other, away);
            Release(game, away);
            game.Wait(1.5f);
            Assert.True(Quaternion.Angle(other.transform.rotation, rest) < 1);
        }
    }
}
