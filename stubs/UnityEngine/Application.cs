// Stand-in for the engine's Application and Handheld (an Android device stand-in): data folders under a root
// that the environment variable UNITY_STANDIN_DATA names (default ./unity-data), the system language and
// reachability the host sets, and URL/quit/movie requests that are logged and recorded for the host.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Application
    {
        internal static SystemLanguage language = SystemLanguage.English;
        internal static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        internal static readonly List<string> openedUrls = new List<string>(), movies = new List<string>();
        internal static bool quitRequested;

        static string DataFolder(string name)
        {
            var root = Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA") ?? "unity-data");
            var dir = Path.Combine(root, name);
            Directory.CreateDirectory(dir);
            return dir;
        }
        public static string persistentDataPath { get { return DataFolder("persistent"); } }
        public static string streamingAssetsPath { get { return DataFolder("StreamingAssets"); } }

        /// <summary>
        /// Always true here, even when no play loop is running, whereas Unity gives false in the
        /// editor outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get { return language; } }
        public static NetworkReachability internetReachability { get { return reachability; } }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); openedUrls.Add(url); }
        public static void Quit() { Debug.Log("Application.Quit"); quitRequested = true; }

        public static int loadedLevel { get { return SceneManager.loadedIndex; } }
        public static string loadedLevelName { get { return SceneManager.loadedName; } }
        public static AsyncOperation LoadLevelAsync(string name) { return SceneManager.Request(SceneManager.Find(name), name); }
        public static AsyncOperation LoadLevelAsync(int index) { return SceneManager.Request(SceneManager.Find(index), "#" + index); }

        internal static void ResetState()
        {
            language = SystemLanguage.English;
            reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            openedUrls.Clear(); movies.Clear(); quitRequested = false;
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// The colour and both modes are ignored, and true comes back at once with nothing shown;
        /// on a device Unity pauses the game while the movie plays.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path);
            Application.movies.Add(path);
            return true;
        }
    }

    public static partial class EngineHost
    {
        public static SystemLanguage SystemLanguage { get { return Application.language; } set { Application.language = value; } }
        public static NetworkReachability InternetReachability { get { return Application.reachability; } set { Application.reachability = value; } }
        /// <summary>URLs passed to Application.OpenURL since the last reset.</summary>
        public static IList<string> OpenedUrls { get { return Application.openedUrls; } }
        /// <summary>Paths passed to Handheld.PlayFullScreenMovie since the last reset.</summary>
        public static IList<string> PlayedMovies { get { return Application.movies; } }
        public static bool QuitRequested { get { return Application.quitRequested; } }
    }
}
