/*
 * Drives the caterpillar scenes through the Player harness. Each test starts a level, feeds it
 * taps, drags or messages, and advances time with Wait or Frames. It then checks transforms, the
 * static CaterpillarAI.currentActivity and lines logged to Engine.Lines. The fruit test reloads
 * level 9 between its cases, so any GameObject reference taken before a reload is stale
 * afterwards. The last test builds its own blockers and calls Food's placement method directly to
 * pin down the free-place arithmetic.
 */
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    /// <summary>The caterpillar between puzzles: walking to a tap, jumping, blinking, and fruit dropped on the floor.</summary>
    public class CaterpillarTests
    {
        /// <summary>
        /// This property looks the object up on every read, so it still finds the caterpillar after
        /// a level load replaces it.
        /// </summary>
        static GameObject Caterpillar { get { return GameObject.FindWithTag("Caterpillar"); } }

        /// <summary>
        /// Projects a world point through the main camera and taps the pixel it lands on. The
        /// Vector2 cast drops the screen depth.
        /// </summary>
        static void TapFloor(Game game, Vector3 world) { game.Tap((Vector2)Camera.main.WorldToScreenPoint(world)); }

        /// <summary>
        /// Loads level 9 directly and lets two frames pass so the new scene's objects exist. It
        /// then waits 5 seconds and returns the new scene's fruit.
        /// </summary>
        static GameObject Reload(Game game)
        {
            Application.LoadLevel(9);
            game.Frames(2);
            game.Wait(5);
            return GameObject.FindWithTag("Food");
        }

        /// <summary>
        /// Horizontal distance only: both y values are zeroed before measuring. For example,
        /// (3,2,4) and (3,0,4) give 0.
        /// </summary>
        static float Flat(Vector3 a, Vector3 b) { a.y = b.y = 0; return Vector3.Distance(a, b); }

        [Fact]
        public void TheCursorAndTheWalkFollowTheNewestTapAndTheCaterpillarSitsFacingTheCamera()
        {
            Game game = Run.InLevel(1);
            Transform cursor = Run.Find("Cursor").transform;
            game.Wait(1);
            TapFloor(game, new Vector3(3, 0, 5));   // still walking in (busy): nothing moves
            // With a tolerance of 1, this fails only if the cursor's x came within 1 of 3, which
            // would mean the early tap moved it.
            Assert.NotEqual(3f, cursor.position.x, 1);
            game.Wait(4);
            // A second tap half a second later must replace this target rather than queue behind
            // it.
            TapFloor(game, new Vector3(-6, 0, 5));
            game.Wait(0.5f);
            Vector3 b = new Vector3(3, 0, 4);
            TapFloor(game, b);
            // Checked straight after the tap, with no frames run, so the walk must begin in the
            // same step as the tap.
            Assert.Equal("NavigatingOnFloor", CaterpillarAI.currentActivity);
            game.Wait(5);
            Assert.True(Flat(cursor.position, b) < 0.1f);
            Assert.True(Flat(Caterpillar.transform.position, b) < 0.5f);
            Assert.Equal("Sitting", CaterpillarAI.currentActivity);
            // Only the horizontal direction to the camera is compared, so the caterpillar's
            // forward is measured against a flat vector.
            Vector3 toCamera = Camera.main.transform.position - Caterpillar.transform.position;
            toCamera.y = 0;
            Assert.InRange(Vector3.Angle(Caterpillar.transform.forward, toCamera), 25f, 50f); // the turn stops some 30 degrees short

            Caterpillar.GetComponent<NavMeshAgent>().enabled = false;   // agent off: the cursor moves, the caterpillar stays
            TapFloor(game, new Vector3(-4, 0, 6));
            game.Wait(2);
            Assert.True(Flat(cursor.position, new Vector3(-4, 0, 6)) < 0.1f);
            // The caterpillar is compared with b, not with the new tap, so it must have stayed
            // within 0.5 of where it sat.
            Assert.True(Flat(Caterpillar.transform.position, b) < 0.5f);
        }

        [Fact]
        public void ATapOnTheCaterpillarStopsItsWalkAndItJumpsThenSitsBlinksAndLooksAround()
        {
            Game game = Run.InLevel(1);
            game.Wait(5);
            // Starts a walk first, so the tap on the caterpillar half a second later lands while
            // it is moving.
            TapFloor(game, new Vector3(4, 0, 6));
            game.Wait(0.5f);
            game.Tap("Caterpillar");
            Assert.True(Run.Logged("anim Caterpillar: JumpToSit"));
            // Checked with no frames advanced, so the jump and the "DND" activity follow the tap
            // at once.
            Assert.Equal("DND", CaterpillarAI.currentActivity);
            Vector3 stoppedAt = Caterpillar.transform.position;
            // Clearing the log makes the next Logged check match only lines written after the
            // jump.
            Engine.Lines.Clear();
            game.Wait(1);
            Assert.True(Run.Logged("anim Caterpillar: Sit"));
            Assert.Equal("Nothing", CaterpillarAI.currentActivity);
            // The tolerance of 0.01 means the walk ended where the tap caught it and did not go on
            // toward (4,0,6).
            Assert.True(Flat(Caterpillar.transform.position, stoppedAt) < 0.01f);

            Renderer eyes = Run.Find("ClosedEyes").GetComponent<Renderer>();
            Transform head = Run.Find("HeadHead").transform;
            int closed = 0;
            var yaws = new System.Collections.Generic.List<float>();
            // Runs 60 * 15 single frames. On each frame it counts whether the closed-eyes renderer
            // is shown and records the head's yaw.
            for (int i = 0; i < 60 * 15; i++)
            {
                game.Frames(1);
                if (eyes.enabled) closed++;
                yaws.Add(Geometry.EulerAnglesToHumanAngles(head.localEulerAngles).y);
            }
            Assert.InRange(closed, 2, 30);            // a few blinks of 0.05 s each
            // The eyes must be open when the loop ends.
            Assert.False(eyes.enabled);
            // Yaws pass through Geometry.EulerAnglesToHumanAngles rather than raw
            // localEulerAngles. A spread above 10 degrees between the extremes shows the head
            // turned.
            Assert.True(yaws.Max() - yaws.Min() > 10); // glances around
        }

        [Fact]
        public void AFruitDroppedInLineLandsOnAFreePlaceAndIsEatenAndWithTheLineFullItStaysTouchable()
        {
            Game game = Run.InLevel(9);
            game.Wait(5);
            GameObject fruit = GameObject.FindWithTag("Food");
            // The target travels as the string "-3,0,-2" through game.Send, addressed by the
            // fruit's object name.
            game.Send(fruit.name, "dropFruitInLine", "-3,0,-2");
            Assert.NotNull(GameObject.FindWithTag("FruitFloorPlaceHolder"));   // its place is claimed while it drops
            game.Wait(0.2f);
            // After 0.2 seconds the placeholder is gone, so the claim lasts only while the fruit
            // drops.
            Assert.Null(GameObject.FindWithTag("FruitFloorPlaceHolder"));
            // The fruit lands within 0.8 of (-3, -1.8) horizontally. Its z moves from the
            // requested -2 onto the line, and its y is exactly 0.
            Assert.True(Flat(fruit.transform.position, new Vector3(-3, 0, -1.8f)) < 0.8f);
            Assert.Equal(0f, fruit.transform.position.y);
            // The fruit is tagged Food again once it has landed.
            Assert.Equal("Food", fruit.tag);
            Assert.Equal("NavigatingOnFloor", CaterpillarAI.currentActivity);   // it goes to eat it
            Transform[] segments = Caterpillar.GetComponent<CaterpillarBody>().segments;
            float thinnest = 9;                                   // squeezing through the hole it eats, a segment thins out
            // Watches 420 frames, keeping the smallest x scale of any segment. The starting value
            // of 9 is replaced by the first real minimum.
            for (int frame = 0; frame < 420; frame++) { game.Frames(1); thinnest = Mathf.Min(thinnest, segments.Min(s => s.localScale.x)); }
            Assert.InRange(thinnest, 0f, 0.7f);
            Assert.True(Run.Logged("anim Caterpillar: Eat"));
            // Uses == null rather than Assert.Null because Unity's equality reports a destroyed
            // object as null while the C# reference still exists.
            Assert.True(fruit == null);

            fruit = Reload(game);                                 // landing again while eaten: eaten all the same, then it sits
            game.Send(fruit.name, "dropFruitInLine", "-3,0,-2");
            Animation anim = Caterpillar.GetComponent<Animation>();
            // Steps frames until Eat plays or 600 frames pass. The wait and check after it confirm
            // the second drop arrives mid-eat.
            for (int frame = 0; frame < 600 && !anim.IsPlaying("Eat"); frame++) game.Frames(1);
            game.Wait(1);
            Assert.True(anim.IsPlaying("Eat"));
            // Drops the same fruit again during the meal. Ten seconds later it must be gone and
            // the caterpillar sitting.
            game.Send(fruit.name, "dropFruitInLine", "-3,0,-2");
            game.Wait(10);
            Assert.True(fruit == null);
            Assert.Equal("Sitting", CaterpillarAI.currentActivity);

            fruit = Reload(game);                                 // between the markers, given in either order
            Food food = fruit.GetComponent<Food>();
            // Reversing the restrictions array swaps the marker order, so landing between them
            // must not depend on which marker comes first.
            food.restrictions = food.restrictions.Reverse().ToArray();
            game.Send(fruit.name, "dropFruitBetweenRestrictions", "-20,0,5");
            game.Wait(0.2f);
            // A requested x of -20 lies outside the markers, and the fruit lands exactly at (-11,
            // -3).
            Assert.True(Flat(fruit.transform.position, new Vector3(-11, 0, -3)) < 0.01f);
            Assert.Equal("Food", fruit.tag);

            fruit = Reload(game);                                 // the line full: it stays and can be touched
            food = fruit.GetComponent<Food>();
            // Fills the line with copies from getMinXPos to getMaxXPos, one foodSpread apart.
            // Instantiate copies the Food tag, so every copy counts as a blocker.
            for (float x = food.getMinXPos(); x <= food.getMaxXPos(); x += food.foodSpread)
                Object.Instantiate(fruit, new Vector3(x, 0, -1.8f), Quaternion.identity);
            // Stores the position so that both drops can be shown to leave the fruit where it was.
            Vector3 at = fruit.transform.position;
            game.Send(fruit.name, "dropFruitInLine", "-3,0,-2");
            game.Wait(1);
            Assert.Equal(at, fruit.transform.position);
            Assert.Equal("Food", fruit.tag);
            // The collider stays enabled while the drop is refused, which keeps the fruit
            // touchable.
            Assert.True(fruit.GetComponent<Collider>().enabled);
            game.Send(fruit.name, "dropFruitBetweenRestrictions", "-8,0,0");
            game.Wait(1);
            Assert.Equal(at, fruit.transform.position);
            Assert.Equal("Food", fruit.tag);
            Assert.Equal("Sitting", CaterpillarAI.currentActivity);
        }

        [Fact]
        public void AFreePlaceIsAFoodSpreadFromTheNearestBlockerWithinTheScreenOrBetweenTheMarkersInEitherOrder()
        {
            Run.InLevel(1);
            Food food = new GameObject("Food").AddComponent<Food>();   // untagged, as while it drops
            var blockers = new System.Collections.Generic.List<GameObject>();
            // Replaces every blocker. The old ones are destroyed immediately so the next lookup no
            // longer finds them, then one Food-tagged object is made per x on the line at z -1.8.
            void Blockers(params float[] xs)
            {
                foreach (GameObject b in blockers) Object.DestroyImmediate(b);
                blockers = xs.Select(x => new GameObject("Blocker") { tag = "Food" }).ToList();
                for (int i = 0; i < xs.Length; i++) blockers[i].transform.position = new Vector3(xs[i], 0, -1.8f);
            }
            // Asks for a place at (x, 3, 9) with the markers given by x only. With both markers
            // left at 0, the first checks show the pair does not restrict the result.
            Vector3 Free(float x, float left = 0, float right = 0)
            {
                return food.getNewPosForFoodBetweenRestrictions(new Vector3(x, 3, 9), new Vector3(left, 0, 0), new Vector3(right, 0, 0));
            }

            Vector3 p = Free(0.7f);                              // nothing on the floor: the spot as asked, in the line
            Assert.Equal(0.7f, p.x, 3);
            Assert.Equal(0f, p.y);
            Assert.InRange(p.z, -2.55f, -1.05f);
            Blockers(0.5f);                                      // too close: the nearer side a foodSpread away
            // These results hold with a foodSpread of 2 and a blocker at 0.5. From 0 the nearer
            // side is the left, 0.5 - 2 = -1.5; from 1 it is the right, 0.5 + 2 = 2.5.
            Assert.Equal(-1.5f, Free(0f).x, 3);
            Assert.Equal(2.5f, Free(1f).x, 3);
            Blockers();
            GameObject claim = new GameObject("Claim") { tag = "FruitFloorPlaceHolder" };   // a fruit in flight claims its place
            claim.transform.position = new Vector3(0.5f, 0, -1.8f);
            // The claim blocks exactly as a fruit does, giving the same -1.5 as a blocker at 0.5.
            Assert.Equal(-1.5f, Free(0f).x, 3);
            Object.DestroyImmediate(claim);

            Blockers(0f, 2f);                                    // right side taken: the left neighbour
            // The request 0.9 lies right of 0, but 0 + 2 is taken, so 0 - 2 = -2 is returned.
            Assert.Equal(-2f, Free(0.9f).x, 3);
            Blockers(0f, -2f);                                   // left side taken: the right neighbour
            Assert.Equal(2f, Free(-0.9f).x, 3);
            Blockers(0f, -2f, 2f);                               // both taken: beside the next blocker out
            // Blockers at -2, 0 and 2 leave nothing beside 0, so the result is 2 + 2 = 4.
            Assert.Equal(4f, Free(0.1f).x, 3);

            Blockers(0f);                                        // markers keep it between them, in either order
            Assert.Equal(-2f, Free(-0.5f).x, 3);
            // With markers at -1 and 3, the left place -2 falls outside them, so the right place 2
            // is chosen. Swapping the markers gives the same result.
            Assert.Equal(2f, Free(-0.5f, -1, 3).x, 3);
            Assert.Equal(2f, Free(-0.5f, 3, -1).x, 3);
            Blockers();
            // With no blockers, -5 is clamped to the nearer marker, -1.
            Assert.Equal(-1f, Free(-5f, 3, -1).x, 3);             // a spot outside them is clamped

            Blockers(0f);                                        // none free between close markers
            // Both -2 and 2 fall outside markers at -1 and 1, so Vector3.zero comes back as the
            // no-place result in either order.
            Assert.Equal(Vector3.zero, Free(0f, -1, 1));
            Assert.Equal(Vector3.zero, Free(0f, 1, -1));
        }
    }
}
