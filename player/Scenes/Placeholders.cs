namespace Player
{
    public static partial class Scenes
    {
        static void Purchases(Kept k) { }
        static void Shelf(Kept k) { }
        static void Legacy() { Splash(); }
    }
}
