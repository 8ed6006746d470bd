// Stand-in for the Unity engine: the device and application settings (Application, SystemInfo, Screen) and their enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// The one place where the stand-in device's settings and their defaults live. The host or a
    /// test sets these; Application, SystemInfo and Screen read them. Reset restores every default.
    /// </summary>
    public static class HostSettings
    {
        /// <summary>
        /// Unity's persistentDataPath is a per-platform folder for the app, not a folder under the
        /// system temp path as here.
        /// </summary>
        public static readonly string DefaultPersistentDataPath = Path.Combine(Path.GetTempPath(), "game-player", "persistent");

        private static string persistentDataPathValue = DefaultPersistentDataPath;

        /// <summary>
        /// The folder for saved files; created when it is read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = persistentDataPathValue;
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
            set
            {
                persistentDataPathValue = value;
            }
        }

        public static string version = "1.0.0";
        public static string identifier = "com.example.game";
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.Korean;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string deviceUniqueIdentifier = "device-0001";
        public static string deviceModel = "Stand-in Phone";
        public static string operatingSystem = "Android OS 10";
        public static DeviceType deviceType = DeviceType.Handheld;
        public static int screenWidth = 1080;
        public static int screenHeight = 1920;

        /// <summary>
        /// Restores every setting above to its default, and clears what Application and Screen
        /// recorded (opened URLs, Quit calls, target frame rate, sleep timeout).
        /// </summary>
        public static void Reset()
        {
            persistentDataPathValue = DefaultPersistentDataPath;
            version = "1.0.0";
            identifier = "com.example.game";
            platform = RuntimePlatform.Android;
            systemLanguage = SystemLanguage.Korean;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            deviceUniqueIdentifier = "device-0001";
            deviceModel = "Stand-in Phone";
            operatingSystem = "Android OS 10";
            deviceType = DeviceType.Handheld;
            screenWidth = 1080;
            screenHeight = 1920;
            Application.ResetRecorded();
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public static class Application
    {
        public static string persistentDataPath => HostSettings.persistentDataPath;
        public static string version => HostSettings.version;
        public static string identifier => HostSettings.identifier;
        public static RuntimePlatform platform => HostSettings.platform;
        public static SystemLanguage systemLanguage => HostSettings.systemLanguage;
        public static NetworkReachability internetReachability => HostSettings.internetReachability;
        /// <summary>
        /// Fixed at true; in Unity this is false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>
        /// Kept only; -1 is Unity's default (the platform's own rate).
        /// </summary>
        public static int targetFrameRate = -1;

        /// <summary>
        /// Every URL passed to OpenURL, oldest first.
        /// </summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static bool QuitCalled;
        public static int QuitCount;

        public static void OpenURL(string url)
        {
            lock (OpenedUrls)
            {
                // Only recorded; Unity hands the URL to the platform, which opens it in a browser
                // or another app.
                OpenedUrls.Add(url);
            }
        }

        /// <summary>
        /// Recorded only: the program goes on, as the host decides.
        /// </summary>
        public static void Quit()
        {
            QuitCalled = true;
            QuitCount++;
        }

        internal static void ResetRecorded()
        {
            lock (OpenedUrls)
            {
                OpenedUrls.Clear();
            }
            QuitCalled = false;
            QuitCount = 0;
            targetFrameRate = -1;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed strings set by the host, where Unity reports the running device's own identifier,
        /// model and operating system.
        /// </summary>
        public static string deviceUniqueIdentifier => HostSettings.deviceUniqueIdentifier;
        public static string deviceModel => HostSettings.deviceModel;
        public static string operatingSystem => HostSettings.operatingSystem;
        public static DeviceType deviceType => HostSettings.deviceType;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed by HostSettings, where Unity reports the current screen or window size in pixels.
        /// </summary>
        public static int width => HostSettings.screenWidth;
        public static int height => HostSettings.screenHeight;

        /// <summary>
        /// Kept only; Unity's default is SleepTimeout.SystemSetting.
        /// </summary>
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>
    /// Lists only some of Unity's platforms, with Unity's numbers; KeyCode below is likewise a
    /// subset of Unity's keys.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }
}
