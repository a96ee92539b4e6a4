// Stand-in for the Unity engine's scripting API (namespace UnityEngine), written from what this
// project calls; not Unity's code. Engine.Frame plays the engine's part, one frame a call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // No scene loads here, so there is nothing to keep.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name) { this.name = name; }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour) Engine.Send(behaviour, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        internal List<IEnumerator> coroutines = new List<IEnumerator>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(this, routine);
            return new Coroutine();
        }
    }

    public class Coroutine { }
    public class WaitForEndOfFrame { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;

        // The default force mode: a force applied over one fixed time step.
        public void AddForce(Vector3 force) => velocity += force * (0.02f / mass);
    }

    public enum KeyCode { A }

    public static class Input
    {
        // The keyboard is a device: the host fills the set of keys held down.
        public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => KeysHeld.Contains(key);
    }

    public static class Engine
    {
        // One frame over the given GameObjects: Start once for each behaviour not yet started,
        // Update for each, then the coroutines waiting for the frame's end.
        public static void Frame(params GameObject[] scene)
        {
            var behaviours = scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            behaviours.ForEach(b => Send(b, "Update"));
            foreach (var behaviour in behaviours)
            {
                var waiting = behaviour.coroutines;
                behaviour.coroutines = new List<IEnumerator>();
                waiting.ForEach(routine => Resume(behaviour, routine));
            }
        }

        // As Unity sends messages: found by name, private or public; what one script throws is
        // logged and the frame goes on.
        internal static void Send(MonoBehaviour behaviour, string message)
        {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            Run(() => method?.Invoke(behaviour, null));
        }

        internal static void Resume(MonoBehaviour behaviour, IEnumerator routine) =>
            Run(() => { if (routine.MoveNext()) behaviour.coroutines.Add(routine); });

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.Log(e is TargetInvocationException ? e.InnerException : e); }
        }
    }
}
