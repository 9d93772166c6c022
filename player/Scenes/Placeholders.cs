namespace Player
{
    // Builders not written yet; each moves to its own file when it is.
    public static partial class Scenes
    {
        static void Purchases(Kept k) { }
        static void Shelf(Kept k) { }
        static void Legacy() { Splash(); }
        static void Tangrams(Level l) { }
        static void Patterns(Level l) { }
        static void PatternsColor(Level l, bool patternMode) { }
        static void Buckets(Level l) { }
        static void ColorBuckets(Level l) { }
        static void BucketsAndShadedBalls(Level l) { }
        static void Domino(Level l) { }
        static void Bridge(Level l) { }
        static void Garden(Level l) { }
        static void Machines(Level l, bool train) { }
    }
}
