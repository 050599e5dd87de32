// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour: components on objects,
// activation with the Awake/OnEnable/OnDisable/OnDestroy messages, lookups and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool self = true, dying;
        public Transform transform { get; }
        /// <summary>
        /// Any integer is accepted here. Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when a script sets a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            all.Add(this);
        }

        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy { get { return self && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            if (!was && activeInHierarchy) Activate();
            else if (was && !activeInHierarchy) Deactivate();
        }

        internal void Attach(Component c) {
            c.owner = this;
            components.Add(c);
        }

        // Runs when this object has just become active in hierarchy, and so have its active children.
        internal void Activate() {
            foreach (Component c in components.ToArray()) if (!c.destroyed && activeInHierarchy) c.Activated();
            foreach (Transform t in transform.children.ToArray()) if (t.gameObject.self) t.gameObject.Activate();
        }

        internal void Deactivate() {
            foreach (Component c in components.ToArray()) if (!c.destroyed) c.Deactivated();
            foreach (Transform t in transform.children.ToArray()) if (t.gameObject.self) t.gameObject.Deactivate();
        }

        internal void DestroyTree() {
            if (dying) return;
            if (activeInHierarchy) Deactivate();
            transform.parentTransform?.children.Remove(transform);
            Dispose();
        }

        void Dispose() {
            dying = true;
            foreach (Component c in components.ToArray()) { c.Destroyed(); c.destroyed = true; }
            foreach (Transform t in transform.children.ToArray()) t.gameObject.Dispose();
            all.Remove(this);
            destroyed = true;
        }

        internal void RemoveComponent(Component c) {
            if (c is Transform) return;
            if (activeInHierarchy) c.Deactivated();
            components.Remove(c);
            c.Destroyed();
            c.destroyed = true;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            FillSerialized(c);
            Attach(c);
            if (activeInHierarchy) c.Activated();
            return c;
        }

        public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() where T : Component { return components.FindAll(c => c is T).ConvertAll(c => (T)c).ToArray(); }

        // Self first, then the children depth first; inactive children are skipped unless asked for.
        public T GetComponentInChildren<T>() where T : Component {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive) where T : Component {
            foreach (Component c in components) if (c is T t) found.Add(t);
            foreach (Transform child in transform.children)
                if (includeInactive || child.gameObject.self) child.gameObject.Collect(found, includeInactive);
        }

        /// <summary>
        /// A name that no script on the object declares does nothing here. Unity's default
        /// SendMessage logs an error when it finds no receiver. Disabled scripts still get the
        /// message, since only destroyed ones are skipped.
        /// </summary>
        public void SendMessage(string methodName) {
            if (!activeInHierarchy) return;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) EngineHost.Send(b, methodName);
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
    }

    public class Component : Object {
        [NonSerialized] internal GameObject owner;
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
        // Self first, then the children depth first; inactive children are skipped unless asked for.
        public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return owner.GetComponentsInChildren<T>(includeInactive); }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        internal virtual void Activated() { }
        internal virtual void Deactivated() { }
        internal virtual void Destroyed() { }
    }

    public class Behaviour : Component {
        internal bool on = true;
        [NonSerialized] internal bool awoken, started;

        public bool enabled {
            get { return on; }
            set {
                if (on == value) return;
                on = value;
                if (awoken && !destroyed && gameObject.activeInHierarchy) Message(value ? "OnEnable" : "OnDisable");
            }
        }

        internal bool live { get { return on && !destroyed && owner.activeInHierarchy; } }
        internal virtual void Message(string name) { }

        internal override void Activated() {
            if (!awoken) { awoken = true; Message("Awake"); }
            if (live) Message("OnEnable");
        }
        internal override void Deactivated() { if (awoken && on) Message("OnDisable"); }
        internal override void Destroyed() { if (awoken) Message("OnDestroy"); }
    }

    public class MonoBehaviour : Behaviour {
        internal override void Message(string name) { EngineHost.Send(this, name); }
        internal override void Deactivated() { base.Deactivated(); StopAllCoroutines(); }
        internal override void Destroyed() { base.Destroyed(); StopAllCoroutines(); }

        public Coroutine StartCoroutine(IEnumerator routine) {
            // The routine is added and run to its first yield even when the object is inactive.
            // Unity refuses to start a coroutine on an inactive object, logs an error and returns
            // null.
            Coroutine c = new Coroutine { owner = this, routine = routine };
            EngineHost.coroutines.Add(c);
            EngineHost.Resume(c);
            return c;
        }

        public void StopAllCoroutines() {
            foreach (Coroutine c in EngineHost.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
        }
    }
}
