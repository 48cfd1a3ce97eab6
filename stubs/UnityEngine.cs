// A plain stand-in for the Unity engine (UnityEngine), which is not rebuilt here: only the members
// that the game's scripts call, and EngineLoop, through which a host runs the frames as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object tests false, as null does.
        public static implicit operator bool(Object exists)
        {
            return exists != null && !exists.destroyed;
        }
    }

    public class MonoBehaviour : Object
    {
        public GameObject gameObject { get; internal set; }
        public bool enabled = true;
        public Transform transform { get { return gameObject.transform; } }

        public void StartCoroutine(IEnumerator routine)
        {
            EngineLoop.StartCoroutine(this, routine);
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform = new Transform();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            component.gameObject = this;
            EngineLoop.Add(component);
            return component;
        }
    }

    public class Transform
    {
        public Vector3 eulerAngles;
        public Quaternion rotation
        {
            get { return new Quaternion { eulerAngles = eulerAngles }; }
            set { eulerAngles = value.eulerAngles; }
        }

        public void Rotate(Vector3 eulers)
        {
            // C#'s % keeps the sign, so a negative sum stays negative here; Unity reports
            // eulerAngles in 0..360.
            eulerAngles = new Vector3((eulerAngles.x + eulers.x) % 360, (eulerAngles.y + eulers.y) % 360, (eulerAngles.z + eulers.z) % 360);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up { get { return new Vector3(0, 1, 0); } }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    // Stands in for a rotation by keeping its Euler angles.
    public struct Quaternion
    {
        public Vector3 eulerAngles;
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get { return EngineLoop.frameTime * timeScale; } }
    }

    public enum KeyCode { LeftArrow, RightArrow, Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return EngineLoop.keysDown.Contains(key);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    // Kept in a plain file, PlayerPrefs.txt in the working folder, one "key=value" a line, so that
    // what is saved survives a restart.
    public static class PlayerPrefs
    {
        const string path = "PlayerPrefs.txt";
        static readonly Dictionary<string, string> prefs = File.Exists(path)
            ? File.ReadAllLines(path).Where(line => line.Contains('=')).ToDictionary(line => line.Substring(0, line.IndexOf('=')), line => line.Substring(line.IndexOf('=') + 1))
            : new Dictionary<string, string>();

        static void Set(string key, string value)
        {
            prefs[key] = value;
            // The file is written on every change; Unity writes on quit or on PlayerPrefs.Save.
            Save();
        }

        static void Save()
        {
            File.WriteAllLines(path, prefs.Select(pref => pref.Key + "=" + pref.Value));
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key)
        {
            int value;
            int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value;
        }

        public static float GetFloat(string key)
        {
            float value;
            float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        public static string GetString(string key)
        {
            string value;
            return prefs.TryGetValue(key, out value) ? value : "";
        }

        public static bool HasKey(string key) { return prefs.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (prefs.Remove(key))
                Save();
        }

        public static void DeleteAll()
        {
            prefs.Clear();
            Save();
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class AudioClip : Object { }

    // Plays a clip by saying on the console what plays and at which volume.
    public class AudioSource : MonoBehaviour
    {
        public AudioClip clip;

        public void Play()
        {
            PlayOneShot(clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("Sound: " + clip.name + " at volume " + AudioListener.volume.ToString(CultureInfo.InvariantCulture));
        }
    }

    public class Texture : Object { }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class AsyncOperation
    {
        public float progress;
        public bool allowSceneActivation = true;
        internal string sceneName;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    public class HideInInspectorAttribute : Attribute { }

    // Not a Unity type: the host's side of the engine's loop. Awake runs when a component is added,
    // Start before its first frame, Update every frame, then the coroutines and the scene loads;
    // OnDestroy when its scene is unloaded. Unity calls these even when they are private.
    public static class EngineLoop
    {
        /// <summary>
        /// Every frame lasts exactly this long here; in Unity, deltaTime follows the real frame
        /// time.
        /// </summary>
        public const float frameTime = 0.02f;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> notStarted = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static float time;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
        }

        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            notStarted.Add(behaviour);
            // Awake runs even on an inactive object here; Unity waits until the object is active.
            Call(behaviour, "Awake");
        }

        // A coroutine runs at once up to its first yield, then on the frames that it waits for.
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            // Here a coroutine stops only when its owner is destroyed; Unity also stops it when
            // the owner's object is deactivated.
            if (!routine.owner || !routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            WaitForSeconds wait = routine.body.Current as WaitForSeconds;
            routine.resumeAt = time + (wait != null ? wait.seconds : 0);
        }

        // The key counts as pressed during the next frame only.
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        public static void RunFrame()
        {
            time += Time.deltaTime;
            foreach (MonoBehaviour behaviour in notStarted.ToArray())
            {
                notStarted.Remove(behaviour);
                // Start is called here whether or not the behaviour is enabled and its object
                // active; Unity waits for both.
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
                if (behaviour && behaviour.enabled && behaviour.gameObject.activeSelf)
                    Call(behaviour, "Update");
            // A coroutine started during this frame's Updates with a zero wait is stepped again in
            // the same frame here; in Unity, a yield of null resumes on the next frame.
            foreach (Routine routine in routines.ToArray())
                if (time >= routine.resumeAt)
                    Step(routine);
            SceneManagement.SceneManager.Step();
            keysDown.Clear();
        }

        // Every behaviour of the open scene gets OnDestroy and is gone.
        public static void UnloadScene()
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                Call(behaviour, "OnDestroy");
                behaviour.destroyed = true;
            }
            behaviours.Clear();
            notStarted.Clear();
            routines.Clear();
            SceneManagement.SceneManager.loading.Clear();
        }

        static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (info != null)
                info.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
