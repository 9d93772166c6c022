namespace Player
{
    // Builders not written yet; each moves to its own file when it is.
    public static partial class Scenes
    {
    }
}
