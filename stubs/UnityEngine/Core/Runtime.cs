// Stand-in for the engine's Time, Debug, Application, Screen, attributes and TextAsset (UnityEngine):
// simulated time (1/60 s a frame), log lines printed with the simulated time, and the application
// settings that the console player sets (persistent data folder, network, system language).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 1f / 60f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameLength;
            deltaTime = FrameLength * timeScale;
            time += deltaTime;
            // Real time advances by one simulated frame per step here, not by the wall clock as in
            // Unity.
            realtimeSinceStartup += FrameLength;
        }

        internal static void ResetClock()
        {
            frameCount = 0; time = 0; realtimeSinceStartup = 0; deltaTime = 0; timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(Text(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Engine.Log("WARNING " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Engine.Log("ERROR " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }

        public static void DrawLine(Vector3 start, Vector3 end) { DrawLine(start, end, Color.white, 0f); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { DrawLine(start, end, color, 0f); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { DrawLine(start, end, color, duration, true); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
            // The line goes to the log instead of being drawn, and color aside the duration and
            // depth test are dropped; Unity draws it in the Scene view.
            Engine.Log("line " + start + " -> " + end + " " + color);
        }

        public static void DrawRay(Vector3 start, Vector3 dir) { DrawLine(start, start + dir); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { DrawLine(start, start + dir, color); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { DrawLine(start, start + dir, color, duration); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { DrawLine(start, start + dir, color, duration); }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian,
        Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "games-data");
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static int loadedLevel { get { return Engine.LoadedLevel; } }
        public static string loadedLevelName { get { return Engine.SceneName(Engine.LoadedLevel); } }
        public static int levelCount { get { return Engine.SceneCount; } }

        public static void LoadLevel(int index) { Engine.RequestLoad(index); }

        public static void LoadLevel(string name) { Engine.RequestLoad(Engine.SceneIndex(name)); }

        public static void Quit()
        {
            Engine.Log("Application.Quit");
            // Quit here only logs and raises a flag, while Unity closes the player.
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Engine.Log("OpenURL " + url);
            // No browser opens; the address is only logged and recorded.
            Engine.OpenedUrls.Add(url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Width, height and dpi are settable values with fixed defaults in this stub, while in
        /// Unity they are read-only and report the real screen.
        /// </summary>
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
        public static float dpi { get; set; } = 132f;
    }

    public sealed class TextAsset : Object
    {
        readonly string content;
        readonly byte[] data;

        public TextAsset(string text) { content = text; data = System.Text.Encoding.UTF8.GetBytes(text); }

        internal TextAsset(byte[] bytes) { data = bytes; content = System.Text.Encoding.UTF8.GetString(bytes); }

        public string text { get { return content; } }
        public byte[] bytes { get { return data; } }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
