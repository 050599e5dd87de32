// Stand-in for Unity's Object: the registry of live objects, Unity's destroyed-equals-null rule,
// Destroy, Find and Instantiate (copying a GameObject hierarchy and its components' fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    /// <summary>
    /// Gives each object an id and a destroyed flag so that a destroyed object compares equal to
    /// null. Instantiate creates fresh components for a GameObject tree and copies serialized
    /// fields through a map from originals to copies, so references inside the tree point at the
    /// copies.
    /// </summary>
    public class Object {
        static int lastId;
        [NonSerialized] internal int id = ++lastId;
        [NonSerialized] internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public int GetInstanceID() { return id; }

        public static bool operator ==(Object x, Object y) {
            bool xNull = (object)x == null || x.destroyed, yNull = (object)y == null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public static void Destroy(Object obj) {
            if (obj == null) return;
            // An object that is neither a GameObject nor a Component, such as a Material or Mesh,
            // is marked destroyed at once, whereas Unity defers Destroy until after the current
            // frame's updates.
            if (obj is GameObject g) g.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }

        public static Object FindObjectOfType(Type type) {
            // Only components of active GameObjects are searched, so asking for GameObject or a
            // non-component type finds nothing, unlike Unity.
            foreach (GameObject g in GameObject.all)
                if (g.activeInHierarchy)
                    foreach (Component c in g.components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type) {
            List<Component> found = new List<Component>();
            foreach (GameObject g in GameObject.all)
                if (g.activeInHierarchy) found.AddRange(g.components.FindAll(type.IsInstanceOfType));
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        // Copies the GameObject of original (or original itself) with all its children; the copy is a root
        // object at the original's world placement, and Awake/OnEnable run once everything is copied.
        public static Object Instantiate(Object original) {
            // Unity can also copy a Material or another asset; here any original that is neither a
            // GameObject nor a Component throws InvalidCastException.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            copy.transform.localScale = source.transform.lossyScale;
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            if (copy.activeSelf) copy.Activate();
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map) {
            GameObject copy = new GameObject(source.name);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.self = source.self;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components) {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children) {
                Transform t = CloneTree(child.gameObject, map).transform;
                t.parentTransform = copy.transform;
                copy.transform.children.Add(t);
                t.localPosition = child.localPosition;
                t.localRotation = child.localRotation;
                t.localScale = child.localScale;
            }
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();

        // Engine types copy all their state; game types copy what Unity serializes (public or [SerializeField]).
        static FieldInfo[] CopiedFields(Type type) {
            if (copiedFields.TryGetValue(type, out FieldInfo[] cached)) return cached;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (t.Assembly == typeof(Object).Assembly || (f.IsPublic && !f.IsInitOnly) || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            return copiedFields[type] = list.ToArray();
        }

        // Unity's serializer leaves no string, array or list field of a script null.
        internal static void FillSerialized(object script) {
            if (script.GetType().Assembly == typeof(Object).Assembly) return;
            foreach (FieldInfo f in CopiedFields(script.GetType())) {
                Type t = f.FieldType;
                if (f.GetValue(script) != null) continue;
                if (t == typeof(string)) f.SetValue(script, "");
                else if (t.IsArray) f.SetValue(script, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(script, Activator.CreateInstance(t));
            }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map) {
            foreach (FieldInfo f in CopiedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map) {
            if (value == null || value is string) return value;
            if (value is Object) return map.TryGetValue(value, out object copy) ? copy : value;
            Type type = value.GetType();
            if (type.IsValueType) return value;
            if (value is Array array) {
                Array a = (Array)array.Clone();
                if (a.Rank == 1) for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)value) list.Add(CopyValue(e, map));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !(value is Delegate)) {
                object n = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, n, map);
                return n;
            }
            // Dictionaries and other reference types that Unity does not serialize end up shared
            // with the original, whereas Unity leaves such fields of the copy as its constructor
            // set them.
            return value;
        }
    }

    // Marks a non-public field of a script as copied by Instantiate, as Unity's inspector serialization does.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
