/*
 * Checks the geometry and helper library without playing a level. It covers ear-clipping
 * triangulation, line-mesh strips, angle helpers, point-in-outline and segment-crossing tests,
 * winding order, number picking and iOS version parsing. Area turns a triangle list into an area
 * on the XZ plane, so triangulation is judged by what it covers and not by its index order.
 * Outline builds a ready Line for the intersect tests. The shared L-shaped outline feeds both the
 * triangulation and the intersect checks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Reads the index list three at a time. The y part of the cross product of two edges is
        /// twice the triangle's area on the XZ plane, and its absolute value makes the winding
        /// irrelevant. For the square's first triangle, (0,0,1) × (1,0,1) has y = 1, giving 0.5,
        /// and two such triangles sum to 1.
        /// </summary>
        static float Area(Vector3[] v, int[] tris)
        {
            float area = 0;
            // Assumes tris.Length is a multiple of three, as each step reads indices i, i+1 and
            // i+2.
            for (int i = 0; i < tris.Length; i += 3)
                area += Mathf.Abs(Vector3.Cross(v[tris[i + 1]] - v[tris[i]], v[tris[i + 2]] - v[tris[i]]).y) / 2;
            return area;
        }

        /// <summary>
        /// Builds a Line from the vertices in the order given and runs Segmentize and then
        /// RecalculateBounds before any intersect test uses it.
        /// </summary>
        static Line Outline(params Vector3[] vertices)
        {
            Line line = new Line { vertices = vertices };
            line.Segmentize();
            line.RecalculateBounds();
            return line;
        }

        /// <summary>
        /// An L of area 3 on the XZ plane: a 2×2 square with the 1×1 corner from (1,1) to (2,2) cut
        /// away. The vertex at (1,0,1) is reflex, which makes this the concave case. In this order
        /// IsOrderClockWise returns true.
        /// </summary>
        static readonly Vector3[] lShape =
        {
            new Vector3(0, 0, 0), new Vector3(0, 0, 2), new Vector3(1, 0, 2), new Vector3(1, 0, 1), new Vector3(2, 0, 1), new Vector3(2, 0, 0),
        };

        [Fact]
        public void GeometryTriangulatesConvexAndConcaveOutlinesByEarClipping()
        {
            Vector3[] square = { new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 0, 0) };
            int[] tris = Geometry.Triangulate(square);
            // Four vertices give two triangles, so six indices.
            Assert.Equal(6, tris.Length);
            Assert.Equal(1f, Area(square, tris), 3);

            tris = Geometry.Triangulate(lShape);
            // Six vertices give 6 − 2 = 4 triangles, so 12 indices. Their area matches the L's 3,
            // and the distinct-index check shows that every vertex is used.
            Assert.Equal(12, tris.Length);
            Assert.Equal(3f, Area(lShape, tris), 3);
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, tris.Distinct().OrderBy(i => i).ToArray());

            // Turning the length-2 forward vector 90° about up gives length-2 right. Vector3 ==
            // compares within Unity's small tolerance.
            Assert.True(Vector3.right * 2 == Geometry.AngleToVector3(90, Vector3.up, Vector3.forward * 2));
            // 270° comes back as −90°, the same turn as a signed angle.
            Assert.Equal(-90f, Geometry.EulerAngleToHumanAngle(270));
            int[] strip = Geometry.CreateLineMesh(lShape, 0.1f).triangles; // a quad and two joints a point, none empty
            // Every triangle of the strip must name three different vertices.
            Assert.All(Enumerable.Range(0, strip.Length / 3), t => Assert.Equal(3, strip.Skip(t * 3).Take(3).Distinct().Count()));
        }

        [Fact]
        public void IntersectTestFindsPointsInsideOutlinesAndCrossingSegments()
        {
            Line outline = Outline(lShape);
            // (0.5, 0.5) lies in the base of the L, (0.5, 1.5) in its upper arm, (1.5, 1.5) in the
            // cut-away corner, and (3, 0.5) beyond the right edge.
            Assert.True(IntersectTest.IsPointInsideOutline(new Vector3(0.5f, 0, 0.5f), outline));
            Assert.True(IntersectTest.IsPointInsideOutline(new Vector3(0.5f, 0, 1.5f), outline));
            Assert.False(IntersectTest.IsPointInsideOutline(new Vector3(1.5f, 0, 1.5f), outline));
            Assert.False(IntersectTest.IsPointInsideOutline(new Vector3(3f, 0, 0.5f), outline));

            // a and b are the two diagonals of the 2×2 square and cross at (1,0,1). c runs
            // parallel to a, shifted 3 along x, so it never meets a.
            LineSegment a = new LineSegment { a = new Vector3(0, 0, 0), b = new Vector3(2, 0, 2) };
            LineSegment b = new LineSegment { a = new Vector3(0, 0, 2), b = new Vector3(2, 0, 0) };
            LineSegment c = new LineSegment { a = new Vector3(3, 0, 0), b = new Vector3(5, 0, 2) };
            foreach (LineSegment s in new[] { a, b, c }) s.RecalculateBounds();
            Assert.True(IntersectTest.DoSegmentsIntersect(a, b));
            Assert.False(IntersectTest.DoSegmentsIntersect(a, c));
            Assert.True(new Vector3(1, 0, 1) == IntersectTest.GetCrossingPoint(a, b));
            Assert.True(new Vector3(3, 0, 0) == IntersectTest.GetCrossingPoint(new Vector3(3, -1, 0), Vector3.up, Vector3.zero, Vector3.right));

            // Segment 0 goes from (0,0) to (2,2) and segment 2 from (2,0) to (0,2). These two
            // cross at (1,0,1), while segments 1 and 3 are the parallel sides.
            Line bowTie = Outline(new Vector3(0, 0, 0), new Vector3(2, 0, 2), new Vector3(2, 0, 0), new Vector3(0, 0, 2));
            bowTie.FindCrossingLinesIndexes();
            Assert.Equal(new[] { 0, 2 }, bowTie.crossingLinesIndexes);
            Assert.True(IntersectTest.IsOrderClockWise(lShape));
            // Reversing the vertex order flips the winding.
            Assert.False(IntersectTest.IsOrderClockWise(lShape.Reverse().ToArray()));
        }

        [Fact]
        public void PickNumbersRepeatsOnlyPastTheRangeAndOSVersionReadsTheFirstDigit()
        {
            Run.Start();
            // Asks for five numbers from 3 up to 6, exclusive, when only 3, 4 and 5 exist. The
            // first three cover the range once each, the last two repeat values from it, and a
            // warning is logged.
            int[] picks = RandomExtras.PickNumbers(3, 6, 5);
            Assert.Equal(new[] { 3, 4, 5 }, picks.Take(3).OrderBy(i => i).ToArray());
            Assert.All(picks, p => Assert.InRange(p, 3, 5));
            Assert.True(Run.Logged("Some numbers will duplicate!"));

            Assert.Equal(8f, OSVersion.GetIOSVersion("iPhone OS 8.1"));
            Assert.Equal(-1f, OSVersion.GetIOSVersion("unknown"));
        }
    }
}
