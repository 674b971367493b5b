// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour: ownership, look-ups and the Unity messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken;

        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        internal virtual void OnAttached() { }

        internal virtual void Awaken() { awoken = true; }

        internal virtual void OnRemoved() { }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform && !gameObject.IsDestroying)
            {
                Console.Error.WriteLine("Destroying the transform component is not allowed: " + name);
                return;
            }
            OnRemoved();
            base.DestroyNow();
            gameObject.RemoveComponent(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Changing enabled here only stops Start, Update and LateUpdate from being sent, while
        /// Unity also sends OnEnable and OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal override void OnAttached() { FrameLoop.Register(this); }

        internal override void Awaken()
        {
            if (awoken) return;
            awoken = true;
            // Only Awake is sent on activation here, while Unity follows it with OnEnable, which
            // this never calls.
            Messages.Send(this, "Awake");
        }

        internal override void OnRemoved()
        {
            if (awoken) Messages.Send(this, "OnDestroy");
        }
    }

    // Finds and calls Unity messages (parameterless instance methods of any visibility, base classes included).
    internal static class Messages
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static void Send(Component target, string message)
        {
            MethodInfo m = Find(target.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException ?? e);
            }
        }

        private static MethodInfo Find(Type type, string message)
        {
            Dictionary<string, MethodInfo> methods;
            if (!cache.TryGetValue(type, out methods)) cache[type] = methods = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (methods.TryGetValue(message, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            methods[message] = found;
            return found;
        }
    }
}
