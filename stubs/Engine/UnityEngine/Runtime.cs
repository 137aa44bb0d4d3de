// Stand-in for the Unity engine's runtime services the scripts call: Application, Time, Input,
// Debug, Screen, PlayerPrefs, Social, Random, Mathf, Camera and the asset types. A plain replacement
// with only the members the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static string loadedLevelName { get; internal set; }

        /// <summary>The machine's own network state.</summary>
        public static NetworkReachability internetReachability
        {
            // This never reports ReachableViaCarrierDataNetwork, because any available interface
            // counts as a local network. Unity tells carrier data apart from Wi-Fi on devices.
            get { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        /// <summary>The scene is swapped at the end of the frame.</summary>
        public static void LoadLevel(string name)
        {
            EngineHost.pendingScene = name;
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineHost.QuitRequested = true;
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            get { return EngineHost.deltaTime; }
        }

        public static int frameCount
        {
            get { return EngineHost.frame; }
        }
    }

    public static class Input
    {
        public static bool GetKeyDown(string name)
        {
            return EngineHost.KeyDown(name);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// This is a plain field, so setting it changes nothing. In Unity it controls when the
        /// device screen dims.
        /// </summary>
        public static int sleepTimeout;
    }

    /// <summary>Kept in the file PLAYER_PREFS names (PlayerPrefs.txt by default), a key a line.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? "PlayerPrefs.txt"; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    foreach (string[] pair in File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')) : new string[0][])
                    {
                        if (pair.Length == 2)
                            values[pair[0]] = pair[1];
                    }
                }
                return values;
            }
        }

        internal static void Reload()
        {
            values = null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            int value;
            return Values.ContainsKey(key) && int.TryParse(Values[key], out value) ? value : 0;
        }

        public static string GetString(string key)
        {
            return Values.ContainsKey(key) ? Values[key] : string.Empty;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        /// <summary>
        /// Every set rewrites the whole file. Unity keeps changes in memory until PlayerPrefs.Save
        /// or quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    /// <summary>The platform's signed-in player: SOCIAL_USER_ID (and SOCIAL_USER_NAME) when set.</summary>
    public class LocalUser
    {
        public bool authenticated { get; internal set; }
        public string id { get; private set; }
        public string userName { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            id = Environment.GetEnvironmentVariable("SOCIAL_USER_ID");
            userName = Environment.GetEnvironmentVariable("SOCIAL_USER_NAME") ?? id;
            authenticated = !string.IsNullOrEmpty(id);
            Debug.Log("Social sign-in " + (authenticated ? "as " + id : "failed"));
            callback(authenticated);
        }
    }

    public static class Social
    {
        public static readonly LocalUser localUser = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social.ReportScore " + score + " to " + board);
            if (callback != null)
                callback(true);
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social.ShowLeaderboardUI");
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>max is excluded.</summary>
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        /// <summary>
        /// NextDouble stays below 1, so max itself is never returned. Unity's float Range includes
        /// max.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class Mathf
    {
        public static int Abs(int value)
        {
            return Math.Abs(value);
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This takes the first Camera found, with no tag check. Unity's Camera.main is the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return Object.FindObjectOfType(typeof(Camera)) as Camera; }
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
