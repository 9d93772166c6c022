/*
 * Tests the garden (level 10), machine (level 11) and train (level 12) scenes. Each ends by
 * loading the next level, and the train's ends in level 1. A shape counts as placed when its
 * parent is the transform of its first fitting snap point. PlaceAll drags one reachable shape per
 * pass and otherwise waits, because wheels and the train move shapes between passes. Watch, in the
 * last test, checks each frame's wagon jumps against the train's total length.
 */
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class GardenMachineTests
    {
        /// <summary>
        /// Returns the first T found in the scene, or null when there is none.
        /// </summary>
        static T One<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

        static DragObject[] Shapes() { return (DragObject[])Object.FindObjectsOfType(typeof(DragObject)); }

        static bool Placed(DragObject d) { return d.transform.parent == d.fittingSnapPoints[0].transform; }

        /// <summary>Drags every shape into its hole once the hole is in reach and the shape on screen, waiting for the wheels (and the train) to bring them.</summary>
        static void PlaceAll(Game game, int leave = 0)
        {
            // Allows at most 60 passes, so a shape that never comes within reach ends the loop
            // instead of hanging it. leave lets a test stop with that many shapes still loose.
            for (int pass = 0; pass < 60 && Shapes().Count(d => !Placed(d)) > leave; pass++)
            {
                // A candidate needs its hole at y 0.5 or higher and its own screen x strictly
                // between 40 and 980 pixels.
                DragObject next = Shapes().FirstOrDefault(d => !Placed(d) && d.fittingSnapPoints[0].transform.position.y >= 0.5f
                    && Game.ScreenPoint(d.gameObject).x is > 40 and < 980);
                // When no shape is in reach, it waits a second for the wheels or the train to
                // bring one round.
                if (next == null) { game.Wait(1); continue; }
                game.Drag(Game.ScreenPoint(next.gameObject), Game.ScreenPoint(next.fittingSnapPoints[0]));
                game.Wait(1.2f);
            }
        }

        /// <summary>
        /// The same drag as elsewhere, but with 10 as its third argument; the tests use it for
        /// flicks.
        /// </summary>
        static void Flick(Game game, Vector2 from, Vector2 to) { game.Drag(from, to, 10); }

        [Fact]
        public void GardenHolesTakeThreeShapesThenGrowAFlowerThatWobblesOnTapAndTheLastEndsTheLevel()
        {
            Game game = Run.InLevel(10);
            game.Wait(5);
            // Three seeds go into Hole1, 1.5 seconds apart. Later seeds rest higher, all below
            // ground, and the grassCircle sounds run 01, 02, 03.
            for (int i = 1; i <= 3; i++) { game.Drag("Seed" + i, "Hole1"); game.Wait(1.5f); }
            float[] depths = Enumerable.Range(1, 3).Select(i => Run.Find("Seed" + i).transform.position.y).ToArray();
            Assert.True(depths[0] < depths[1] && depths[1] < depths[2] && depths[2] < 0);
            var notes = Engine.Lines.Where(l => l.Contains("grassCircle")).ToArray();
            // The two characters after the 11 letters of "grassCircle" give the sound number.
            Assert.Equal(new[] { "01", "02", "03" }, notes.Select(l => l.Substring(l.IndexOf("grassCircle") + 11, 2)));

            FlowerGrow flower = One<FlowerGrow>();
            // The flower follows the static flowerSpawnIndexes, one-based in its name: index 0
            // gives Flower1(Clone).
            Assert.Equal("Flower" + (GameControllerGarden.flowerSpawnIndexes[0] + 1) + "(Clone)", flower.name);
            Assert.Equal(Run.Find("Hole1").transform.position, flower.transform.position);
            Assert.True(Geometry.EulerAngleToHumanAngle(Run.Find("HeadHead").transform.localEulerAngles.x) < -20);
            Assert.All(flower.segments, s => Assert.Equal(Vector3.one, s.localScale));
            float wobble = flower.segments[0].localEulerAngles.x;
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(0, wobble)) > 1);
            // Every segment shares one wobble angle, to three decimals, and that angle is more
            // than 1 degree from zero.
            Assert.All(flower.segments, s => Assert.Equal(wobble, s.localEulerAngles.x, 3));
            game.Wait(3);
            // After 3 seconds the top segment is still again; the tap on the flower then restarts
            // its wobble.
            Assert.Equal(0, Mathf.DeltaAngle(0, flower.segments[4].localEulerAngles.x), 1);
            game.Tap(Game.ScreenPoint(flower.gameObject));
            game.Wait(0.2f);
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(0, flower.segments[4].localEulerAngles.x)) > 1);

            // Uses integer division, (i + 2) / 3, so seeds 4 to 6 go to Hole2 and seeds 7 to 9 to
            // Hole3, making three flowers in all.
            for (int i = 4; i <= 9; i++) { game.Drag("Seed" + i, "Hole" + (i + 2) / 3); game.Wait(1.5f); }
            Assert.Equal(3, Object.FindObjectsOfType(typeof(FlowerGrow)).Length);
            game.Wait(5.5f);
            Assert.Equal(11, Application.loadedLevel);
            int[] order = GameControllerGarden.flowerSpawnIndexes;
            Application.LoadLevel(10);
            game.Frames(2);
            // Reloading level 10 keeps the very same static array, and flowersSpawned stays at 3.
            Assert.Same(order, GameControllerGarden.flowerSpawnIndexes);
            Assert.Equal(3, GameControllerGarden.flowersSpawned);
        }

        [Fact]
        public void MachineShapesFitOnlyTheirWheelHolesAndWhenAllArePlacedTheCaterpillarLeavesThroughTheDoor()
        {
            Game game = Run.InLevel(11);
            game.Wait(5);
            MachinesGameController machines = One<MachinesGameController>();
            DragObject[] shapes = Shapes();
            // Counts the shapes whose hole hangs on each wheel: 3 on the first and 4 on the
            // second.
            Assert.Equal(new[] { 3, 4 }, machines.wheelTransforms.Select(w => shapes.Count(s => s.fittingSnapPoints[0].transform.parent == w)));
            // Each hole mesh has exactly three triangle indices per vertex.
            Assert.All(shapes, s => { Mesh m = s.fittingSnapPoints[0].GetComponent<MeshFilter>().sharedMesh; Assert.Equal(m.vertexCount * 3, m.triangles.Length); });
            // Substring(12) drops the 12-letter "machineShape" prefix. The shapes then cycle the
            // four textures in order from the first one, so first = 2 gives 3, 4, 1, 2, 3, and so
            // on.
            int first = int.Parse(shapes[0].renderer.material.mainTexture.name.Substring(12)) - 1;
            Assert.Equal(shapes.Select((s, i) => "machineShape" + ((first + i) % 4 + 1)), shapes.Select(s => s.renderer.material.mainTexture.name));

            // A shape with a raised hole is dragged to the raised hole farthest from its own on
            // screen. It must end up unparented, back at its start.
            DragObject a = shapes.First(s => s.fittingSnapPoints[0].transform.position.y > 0.5f);
            GameObject otherHole = shapes.Select(s => s.fittingSnapPoints[0]).Where(h => h.transform.position.y > 0.5f)
                .OrderBy(h => (Game.ScreenPoint(h) - Game.ScreenPoint(a.fittingSnapPoints[0])).sqrMagnitude).Last();
            Vector3 start = a.transform.position;
            game.Drag(Game.ScreenPoint(a.gameObject), Game.ScreenPoint(otherHole));
            game.Wait(2);
            Assert.Null(a.transform.parent);
            Assert.Equal(start, a.transform.position);

            PlaceAll(game);
            Assert.All(shapes, s => Assert.True(Placed(s)));
            Assert.True(Run.Logged("Adjusting Wheel Rotation"));
            // Input stays off once the last shape is placed. 4.5 seconds later the sounds have
            // played, every nav mesh obstacle is off and the door stands at 120 degrees.
            Assert.False(TapAndSwipeController.inputEnabled);
            game.Wait(4.5f);
            Assert.True(Run.Logged("shapes_wheel_spin") && Run.Logged("trapdoor"));
            Assert.All(Engine.AllComponents<NavMeshObstacle>(), o => Assert.False(o.enabled));
            Assert.Equal(120, machines.door.localEulerAngles.y, 1);
            game.Wait(8);
            Assert.Equal(12, Application.loadedLevel);
        }

        [Fact]
        public void TrainCarriesTheShapesFollowsADragAndEndsInTheFirstLevel()
        {
            Game game = Run.InLevel(12);
            game.Wait(5);
            ToyTrain train = One<ToyTrain>();
            Assert.Equal(8, train.wagons.Length);
            Assert.All(train.wagons, w => Assert.False(w.IsEmpty()));
            // Follows the wagon nearest x 0 while the rail is dragged 200 px either side of the
            // train's screen point.
            Transform wagon = train.wagons.OrderBy(w => Mathf.Abs(w.transform.position.x)).First().transform;
            float x = wagon.position.x;
            Vector2 rail = Game.ScreenPoint(train.gameObject);
            game.Drag(rail - Vector2.right * 200, rail + Vector2.right * 200);
            // Unprojects both ends of the drag at depth 14.6 to get the world distance the finger
            // covered. The wagon must move that far, checked at zero decimals.
            float fingerTravel = Camera.main.ScreenToWorldPoint(new Vector3(rail.x + 200, rail.y, 14.6f)).x - Camera.main.ScreenToWorldPoint(new Vector3(rail.x - 200, rail.y, 14.6f)).x;
            Assert.Equal(fingerTravel, wagon.position.x - x, 0);

            PlaceAll(game);
            // Once every shape is placed, all wagons are empty, and level 1 loads within 13
            // seconds.
            Assert.All(train.wagons, w => Assert.True(w.IsEmpty()));
            game.Wait(13);
            Assert.Equal(1, Application.loadedLevel);
        }

        [Fact]
        public void AFlickedWheelSpinsOnLosingItsFrictionEveryFixedStepAndATouchStopsIt()
        {
            Game game = Run.InLevel(11);
            game.Wait(5);
            Transform wheel = Run.Find("Wheel1").transform;
            Vector2 c = Game.ScreenPoint(wheel.gameObject);
            // Flicks 140 px rightward across the wheel, 70 px above its centre.
            Flick(game, c + new Vector2(-70, 70), c + new Vector2(70, 70));
            // Measures degrees per second over 0.1 seconds. DeltaAngle keeps a step across 0/360
            // short and signed.
            float Speed() { float z = wheel.localEulerAngles.z; game.Wait(0.1f); return Mathf.DeltaAngle(z, wheel.localEulerAngles.z) / 0.1f; }
            float early = Speed();
            game.Wait(0.9f);
            float late = Speed();
            // Early speed must be below -300 degrees per second, and the wheel is still turning a
            // second later.
            Assert.True(early < -300 && late < 0, early + " " + late);
            // The speed lost between the two samples matches friction removed every fixed step,
            // friction / fixedDeltaTime per second, within 20. For example, friction 5 with a 0.02
            // step loses 250, so -400 becomes about -150.
            Assert.InRange(late - early - wheel.GetComponent<Wheel>().friction / Time.fixedDeltaTime, -20, 20);

            // Waits as if the wheel loses 200 degrees per second each second, plus 0.5 seconds,
            // before expecting it stopped.
            game.Wait(-late / 200 + 0.5f);
            Assert.Equal(0, Speed());

            Flick(game, c + new Vector2(-70, 70), c + new Vector2(70, 70));
            // A tap 60 px above the centre, right after a flick, stops the wheel within two
            // frames.
            game.Tap(c + new Vector2(0, 60));
            game.Frames(2);
            Assert.Equal(0, Speed());
        }

        [Fact]
        public void LoadedWagonsThatWrapAtIdleSpeedCloseUpBehindTheLastLoadedOrVisibleOneAndFastOrEmptyOnesJustWrap()
        {
            Game game = Run.InLevel(12);
            game.Wait(5);
            ToyTrain train = One<ToyTrain>();
            // The length of the whole train; a wrap moves a wagon forward by nearly this much.
            float length = train.wagons.Length * train.wagonLength;
            // Leaves five shapes loose, so some wagons stay loaded while others are empty.
            PlaceAll(game, 5);

            int regrouped = 0, emptyWraps = 0, fastWraps = 0;
            // A jump of half the train length or more is a wrap. Empty wagons, and any wagon while
            // fast, wrap by between length - 1.5 and length. A loaded wagon at idle speed must
            // land one wagonLength behind the farthest other wagon that is loaded or visible. Its
            // wrap counts as a close-up when the jump is under length - 1.
            void Watch(float seconds, bool fast)
            {
                for (int f = 0; f < seconds * 60; f++)
                {
                    float[] before = train.wagons.Select(w => w.transform.position.x).ToArray();
                    game.Frames(1);
                    for (int i = 0; i < train.wagons.Length; i++)
                    {
                        Wagon w = train.wagons[i];
                        float jump = w.transform.position.x - before[i];
                        if (jump < length / 2) continue;
                        if (w.IsEmpty() || fast) { Assert.InRange(jump, length - 1.5f, length); if (!fast) emptyWraps++; else if (!w.IsEmpty()) fastWraps++; continue; }
                        // Max needs at least one other wagon that is loaded or visible, or it
                        // throws.
                        float behind = train.wagons.Where(o => o != w && (!o.IsEmpty() || o.IsVisible())).Max(o => o.transform.position.x);
                        Assert.Equal(behind + train.wagonLength, w.transform.position.x, 1);
                        if (jump < length - 1) regrouped++;
                    }
                }
            }
            Watch(30, false);
            Assert.True(regrouped > 0 && emptyWraps > 0, regrouped + " " + emptyWraps);

            Vector2 rail = Game.ScreenPoint(train.gameObject);
            // A 600 px leftward flick over the rail speeds the train up for the fast case.
            Flick(game, rail + Vector2.right * 300, rail - Vector2.right * 300);
            Watch(0.3f, true);
            Assert.True(fastWraps > 0);
        }
    }
}
