// Stand-in for UnityEngine's GameObject: components, hierarchy activation and component look-ups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private static readonly List<GameObject> all = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();
        private bool active = true;
        private bool destroying;
        internal bool keepOnLoad;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = false;
            foreach (Type t in components ?? Type.EmptyTypes)
                if (typeof(RectTransform).IsAssignableFrom(t)) rect = true;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            transform.awoken = true;
            this.components.Add(transform);
            all.Add(this);
            foreach (Type t in components ?? Type.EmptyTypes)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get; }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            // Deactivating sends nothing here, and activating only awakens components not yet
            // awoken, while Unity also sends OnDisable and OnEnable.
            if (value) OnHierarchyActivated();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            // On a destroyed object this returns null, while Unity throws a
            // MissingReferenceException.
            if (destroyed || destroying || componentType == null) return null;
            if (typeof(Transform).IsAssignableFrom(componentType))
                return componentType.IsInstanceOfType(transform) ? transform : null;
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            c.OnAttached();
            if (activeInHierarchy) c.Awaken();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (!c.destroyed && c is T t) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(found, includeInactive, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(found, includeInactive, false);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            if (!activeInHierarchy) return default(T);
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        private void Collect<T>(List<T> found, bool includeInactive, bool firstOnly)
        {
            if (destroyed || !includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T t)
                {
                    found.Add(t);
                    if (firstOnly) return;
                }
            }
            foreach (Transform child in transform.Children())
            {
                if (!includeInactive && !child.gameObject.active) continue;
                child.gameObject.Collect(found, includeInactive, firstOnly);
                if (firstOnly && found.Count > 0) return;
            }
        }

        internal static List<GameObject> All() { return new List<GameObject>(all); }

        internal List<Component> Components() { return new List<Component>(components); }

        internal void OnHierarchyActivated()
        {
            if (destroyed || !activeInHierarchy) return;
            foreach (Component c in Components())
                if (!c.destroyed) c.Awaken();
            foreach (Transform child in transform.Children())
                child.gameObject.OnHierarchyActivated();
        }

        internal bool IsDestroying { get { return destroying; } }

        internal void RemoveComponent(Component c) { components.Remove(c); }

        internal override void DestroyNow()
        {
            if (destroyed || destroying) return;
            destroying = true;
            foreach (Transform child in transform.Children())
                child.gameObject.DestroyNow();
            // Components are removed here without OnDisable, while Unity sends OnDisable to active
            // behaviours before OnDestroy.
            foreach (Component c in Components())
                c.DestroyNow();
            transform.Detach();
            all.Remove(this);
            base.DestroyNow();
        }
    }
}
