/*
 * Plays bucket levels 5 to 7 by dragging shapes onto buckets through the test player. The first
 * three tests check three outcomes: a wrong throw leaves the shape exactly where it started, a
 * full bucket gets balloons and rises, and filling all three buckets puts the trapdoor lid at (7,
 * 0, 4) and loads the next level. Colour comes from the second underscore-separated part of a
 * texture name, and labels and shapes are read the same way. The last test reloads levels 6 and 7
 * to check how the label colours change between loads.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class BucketTests
    {
        /// <summary>
        /// Waits out the camera pan so that drags land on the scene's final screen positions.
        /// </summary>
        static Game Level(int index)
        {
            Game game = Run.InLevel(index);
            game.Wait(4.5f); // the camera pans in
            return game;
        }

        static GameObject[] Labels() { return Engine.SceneObjects().Where(g => g.name == "Label").ToArray(); }
        static List<GameObject> Shapes() { return Object.FindObjectsOfType(typeof(DragObject)).Cast<DragObject>().Select(d => d.gameObject).ToList(); }
        /// <summary>
        /// Takes index 1 of the texture name split on '_'. For example, a_b_c gives b. A name
        /// without an underscore throws.
        /// </summary>
        static string Colour(GameObject g) { return g.GetComponent<Renderer>().sharedMaterial.mainTexture.name.Split('_')[1]; }
        static Bucket Bucket(int n) { return Run.Find("Bucket" + n).GetComponent<Bucket>(); }
        /// <summary>
        /// Counts every engine line containing "sound: note" so far, so tests compare a count taken
        /// before with one taken after.
        /// </summary>
        static int Notes() { return Engine.Lines.Count(l => l.Contains("sound: note")); }

        static void Throw(Game game, GameObject shape, int bucket)
        {
            game.Drag(Game.ScreenPoint(shape), Game.ScreenPoint(Run.Find("Bucket" + bucket)));
            game.Wait(1);
        }

        static void SwingsBack(Game game, GameObject shape, int bucket)
        {
            Vector3 start = shape.transform.position;
            Throw(game, shape, bucket);
            game.Wait(1);
            // The position must equal the start exactly, and the shape must still exist after the
            // extra second.
            Assert.True(shape != null && shape.transform.position == start, shape.name + " back from bucket " + bucket);
        }

        /// <summary>Every shape of a bucket's kind into it; then the trapdoor opens where the last went and the next level loads.</summary>
        static void FillAndExpect(Game game, System.Func<GameObject, int, bool> fits, int next)
        {
            // Pairs the b-th label's kind with bucket b. ToList fixes the shapes to throw before
            // any throw changes the scene.
            for (int b = 1; b <= 3; b++)
                foreach (GameObject s in Shapes().Where(s => fits(s, b)).ToList()) Throw(game, s, b);
            // Checked straight after the last throw. The 16 seconds that follow cover the trapdoor
            // and the level load.
            Assert.Equal(new Vector3(7, 0, 4), Run.Find("Lid(Clone)").transform.position);
            game.Wait(16);
            Assert.Equal(next, Application.loadedLevel);
        }

        [Fact]
        public void ShapesGoIntoTheBucketOfTheirLabelWhichRisesAwayWhenFullAndTheLastOpensTheTrapdoor()
        {
            Game game = Level(5);
            // A label material named XLabel gives XShape(Clone), the name of the shapes it
            // accepts.
            string[] kinds = Labels().Select(l => l.GetComponent<Renderer>().sharedMaterial.name.Replace("Label", "Shape(Clone)")).ToArray();
            Assert.Equal(3, kinds.Distinct().Count());
            Assert.All(kinds, k => Assert.Equal(3, Shapes().Count(s => s.name == k)));
            Assert.Equal(9, Shapes().Count);

            // Any shape of another kind is thrown at bucket 1 first, and no balloon may appear for
            // it.
            SwingsBack(game, Shapes().First(s => s.name != kinds[0]), 1);
            Assert.Null(Run.Find("Balloon(Clone)"));
            int notes = Notes();
            foreach (GameObject s in Shapes().Where(s => s.name == kinds[0]).ToList()) Throw(game, s, 1);
            Assert.Equal(notes + 3, Notes()); // a wiggle each
            Assert.Equal(3, Bucket(1).listOfBalloons.Count);
            game.Wait(4);
            // Four seconds after the third throw, the full bucket and its balloons are above y 10
            // while bucket 2 has not moved.
            Assert.True(Bucket(1).transform.position.y > 10);
            Assert.All(Bucket(1).listOfBalloons, b => Assert.True(b.transform.position.y > 10));
            Assert.Equal(0, Bucket(2).transform.position.y);
            FillAndExpect(game, (s, b) => s.name == kinds[b - 1], 6);
        }

        [Fact]
        public void ColourBucketsTakeShapesOfTheirColourAndGetBalloonsOfItWhileFillersFitNowhere()
        {
            Game game = Level(6);
            string[] colours = Labels().Select(Colour).ToArray();
            // Fillers are the shapes whose colour matches no label. Each one is tried once in its
            // own bucket.
            List<GameObject> fillers = Shapes().Where(s => !colours.Contains(Colour(s))).ToList();
            Assert.Equal(3, fillers.Count);
            for (int b = 1; b <= 3; b++) SwingsBack(game, fillers[b - 1], b);
            SwingsBack(game, Shapes().First(s => Colour(s) == colours[0]), 2);
            Assert.Null(Run.Find("Balloon(Clone)"));

            foreach (GameObject s in Shapes().Where(s => Colour(s) == colours[0]).ToList()) Throw(game, s, 1);
            // Each balloon's texture is balloon_ followed by the bucket's colour.
            Assert.All(Bucket(1).listOfBalloons, b => Assert.Equal("balloon_" + colours[0], b.GetComponent<Balloon>().balloonTransform.GetComponent<Renderer>().sharedMaterial.mainTexture.name));
            FillAndExpect(game, (s, b) => Colour(s) == colours[b - 1], 7);
        }

        [Fact]
        public void ShadedBallsGoToTheBucketOfTheirColourFamilyAndDistractorsFitNowhere()
        {
            Game game = Level(7);
            string[] families = Labels().Select(Colour).ToArray();
            // Distractors are found by texture prefix. Their colour part is still index 1, which
            // the last test compares with the families.
            List<GameObject> distractors = Shapes().Where(s => s.GetComponent<Renderer>().sharedMaterial.mainTexture.name.StartsWith("distractor_")).ToList();
            Assert.Equal(3, distractors.Count);
            Assert.All(families, f => Assert.Equal(3, Shapes().Count(s => Colour(s) == f && !distractors.Contains(s))));
            SwingsBack(game, distractors[0], 1);
            SwingsBack(game, Shapes().First(s => Colour(s) == families[1] && !distractors.Contains(s)), 3);
            FillAndExpect(game, (s, b) => Colour(s) == families[b - 1] && !distractors.Contains(s), 8);
        }

        [Fact]
        public void BucketColoursSteerAwayFromTheLastLoadsAndFillersNeverMatchABucket()
        {
            // The camera wait is skipped because only labels and shapes are read here.
            Game game = Run.InLevel(6);
            string[] last = Labels().Select(Colour).ToArray();
            for (int load = 0; load < 5; load++)
            {
                Application.LoadLevel(6);
                // Two frames let the reloaded scene place its labels and shapes.
                game.Frames(2);
                string[] colours = Labels().Select(Colour).ToArray();
                // Each load shares no colour with the load before it, checked over five reloads.
                Assert.Empty(colours.Intersect(last));
                Assert.Equal(3, colours.Distinct().Count());
                Assert.Equal(3, Shapes().Count(s => !colours.Contains(Colour(s))));
                last = colours;
            }

            // The shaded balls keep their colour index from load to load; distractors are of other families.
            Application.LoadLevel(7);
            game.Frames(2);
            string[] families = Labels().Select(Colour).ToArray();
            for (int load = 0; load < 3; load++)
            {
                Application.LoadLevel(7);
                game.Frames(2);
                // Unlike level 6, level 7 must give the same label families, in the same order, on
                // every reload.
                Assert.Equal(families, Labels().Select(Colour).ToArray());
                Assert.All(Shapes().Where(s => s.GetComponent<Renderer>().sharedMaterial.mainTexture.name.StartsWith("distractor_")),
                    d => Assert.DoesNotContain(Colour(d), families));
            }
        }
    }
}
