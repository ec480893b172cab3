// Stand-in for the Unity engine's runtime services: Time, Input, Screen, Camera, Application, SystemInfo,
// PlayerPrefs, Debug, and Social (the phone's game service).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static float timeScale = 1;
        public static int frameCount;
    }

    public enum KeyCode { None, Escape }

    // The host sets the pointer and presses for the next frame; Down, Up and KeyDown last that one frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        static bool pressNext, releaseNext, down, up;
        static KeyCode keyNext, key;

        /// <summary>
        /// Only button 0 ever reports a press, where Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode code) => code != KeyCode.None && key == code;

        public static void PressMouse() => pressNext = true;
        public static void ReleaseMouse() => releaseNext = true;
        public static void PressKey(KeyCode code) => keyNext = code;

        internal static void BeginFrame()
        {
            down = pressNext;
            up = releaseNext;
            key = keyNext;
            pressNext = releaseNext = false;
            keyNext = KeyCode.None;
        }

        internal static void EndFrame()
        {
            down = up = false;
            key = KeyCode.None;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes, where Unity reports the real screen or window size.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    // Orthographic only.
    public class Camera : MonoBehaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Any Camera found is returned, where Unity picks the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => (Camera)Engine.Find(typeof(Camera));
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * aspect, c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3(((w.x - c.x) / (orthographicSize * aspect) + 1) / 2 * Screen.width, ((w.y - c.y) / orthographicSize + 1) / 2 * Screen.height, w.z - c.z);
        }
    }

    public static class Application
    {
        public static event Action quitting;

        // The folder comes from the setting GAME_DATA_PATH, else a folder under the temp dir.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The URL is only logged, where Unity opens it in a browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Open URL: " + url);

        /// <summary>
        /// The process keeps running after the log and the quitting event, where a Unity player
        /// shuts down.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitting?.Invoke();
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => ((uint)Environment.MachineName.GetHashCode()).ToString("x8");
    }

    // Kept in a JSON file under persistentDataPath, written at each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;

        static string File => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (loadedFrom != File)
                {
                    loadedFrom = File;
                    values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values));
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class LocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }

    // The phone's game service: the player is signed in on asking; ReportScore keeps the best score per board.
    public static class Social
    {
        public static readonly LocalUser localUser = new LocalUser();
        public static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (localUser.authenticated && (!bestScores.TryGetValue(board, out long best) || score > best)) bestScores[board] = score;
            Debug.Log("Social: score " + score + " reported to " + board);
            callback(localUser.authenticated);
        }
    }
}
