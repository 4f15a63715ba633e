// Stand-in for the Unity engine (not on this machine): the objects, components, messages, scenes and
// player loop that the game's scripts call, plain and in memory. Engine is the stand-in's own entry:
// the host (example/) drives frames through it as Unity's player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal virtual bool Alive => !destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) =>
            a is null || !a.Alive ? b is null || !b.Alive : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Takes only a GameObject here; passing a component throws InvalidCastException, while
        /// Unity keeps that component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).persistent = true;

        /// <summary>
        /// Also takes only a GameObject here, where Unity removes just a component that is passed
        /// to it.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            var go = (GameObject)obj;
            if (go.destroyed) return;
            go.destroyed = true;
            GameObject.all.Remove(go);
            foreach (var c in go.components)
            {
                if (c.enabledNow) c.Send("OnDisable");
                if (c.awake) c.Send("OnDestroy");
            }
        }

        public static T FindObjectOfType<T>() where T : Object =>
            GameObject.Live().SelectMany(go => go.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        /// <summary>
        /// Any string is accepted here; Unity throws when a tag that is not defined in the project
        /// is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        internal static GameObject[] Live() => all.Where(go => go.activeSelf).ToArray();

        public static GameObject FindWithTag(string tag) => Live().FirstOrDefault(go => go.tag == tag);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (activeSelf) component.SetEnabled(true);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            activeSelf = value;
            foreach (var component in components.ToArray())
                if (!destroyed) component.SetEnabled(value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        /// <summary>
        /// Read-only here; in Unity, setting a component's name renames its GameObject.
        /// </summary>
        public new string name => gameObject.name;
        internal bool awake, enabledNow;
        internal override bool Alive => !gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void SetEnabled(bool value)
        {
            if (value && !awake)
            {
                awake = true;
                Send("Awake");
                if (gameObject.destroyed) return;
            }
            if (value == enabledNow) return;
            enabledNow = value;
            Send(value ? "OnEnable" : "OnDisable");
        }

        // Messages are the scripts' own methods, private or public, called by name.
        internal void Send(string message, object argument = null)
        {
            var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            var arguments = method.GetParameters().Length == 0 ? null : new[] { argument };
            // Exceptions from a script's method reach the caller here, so one thrown in Update
            // ends the rest of that frame. Unity logs such an exception and goes on with the other
            // scripts.
            method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Returns nothing here; Unity's StartCoroutine returns a Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var running = new Engine.Routine { owner = this, routine = routine };
            if (running.Step()) Engine.routines.Add(running);
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        /// <summary>
        /// Advances only by whole frames of 0.02 s as the host runs them, not with real time as in
        /// Unity.
        /// </summary>
        public static float time { get; internal set; }
    }

    /// <summary>The player loop, driven by the host: frames of 0.02 s.</summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        static int _frame;
        internal static readonly List<Routine> routines = new List<Routine>();

        internal class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator routine;
            float _until;
            int _frame;

            internal bool Step()
            {
                _frame = Engine._frame;
                if (!routine.MoveNext()) return false;
                _until = Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0) - 1e-4f;
                return true;
            }

            internal bool Due => _frame != Engine._frame && Time.time >= _until;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Frame();
        }

        /// <summary>
        /// No Start message is sent here, unlike Unity, which calls Start before a script's first
        /// Update. FixedUpdate runs exactly once each frame.
        /// </summary>
        public static void Frame()
        {
            Time.time = ++_frame * FrameTime;
            SceneManagement.SceneManager.LoadPending();
            SendAll("FixedUpdate");
            Physics2D.Contacts();
            SendAll("Update");
            foreach (var running in routines.ToArray())
            {
                if (running.owner == null || !running.owner.gameObject.activeSelf) routines.Remove(running);
                else if (running.Due && !running.Step()) routines.Remove(running);
            }
        }

        static void SendAll(string message)
        {
            foreach (var component in GameObject.Live().SelectMany(go => go.components).ToArray())
                if (component.enabledNow && component.Alive) component.Send(message);
        }

        /// <summary>Destroys every object and clears the loop, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray()) Object.DestroyImmediate(go);
            routines.Clear();
            _frame = 0;
            Time.time = 0;
            SceneManagement.SceneManager.Reset();
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 zero => default;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})");
    }

    public struct LayerMask
    {
        public int value;
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SerializeField : Attribute { }

    public class Texture2D : Object { }

    public enum CursorMode { ForceSoftware }

    public static class Cursor
    {
        /// <summary>
        /// Does nothing here; Unity's SetCursor changes the cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public float fillAmount = 1;
    }
}

namespace UnityEngine.U2D
{
    // GameManager imports this namespace and calls nothing in it.
    internal class Namespace { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        static int _pending = -1;

        /// <summary>Takes effect at the start of the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => _pending = sceneBuildIndex;

        internal static void LoadPending()
        {
            if (_pending < 0) return;
            var scene = new Scene { buildIndex = _pending };
            _pending = -1;
            foreach (var go in GameObject.all.ToArray())
                if (!go.persistent) Object.DestroyImmediate(go);
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            _pending = -1;
        }
    }
}
