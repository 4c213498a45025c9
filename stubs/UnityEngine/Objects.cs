// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform, RectTransform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int instanceId = Interlocked.Increment(ref lastId);
        string objectName = "";
        internal bool destroyed, dying;

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.go, null) ? c.go.name : objectName; }
            set
            {
                if (this is Component c && !ReferenceEquals(c.go, null)) c.go.name = value;
                else objectName = value;
            }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return instanceId; }

        // A destroyed object compares equal to null, as in Unity.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.instanceId = Interlocked.Increment(ref lastId);
            return copy;
        }

        public static void Destroy(Object obj) { Engine.QueueDestroy(obj, 0f); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The root of the given object is marked, whereas Unity applies DontDestroyOnLoad only
            // to root objects and just warns for a child.
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, false); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, false, false); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var c in Engine.SceneComponents())
            {
                if (c is T t) return t;
            }
            return null;
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool activeSelfFlag = true, asset, inRoots, dontDestroy;

        /// <summary>
        /// A plain field that takes any string; Unity's tag setter throws for a tag that is not
        /// defined.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transformRef = new Transform();
            Engine.Attach(this, transformRef);
            asset = Engine.assetDepth > 0;
            if (!asset) Engine.AddRoot(this);
        }

        public Transform transform { get { return transformRef; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transformRef; t != null; t = t.parentT)
                {
                    if (!t.go.activeSelfFlag) return false;
                }
                return true;
            }
        }

        // Part of the loaded scenes (not a prefab asset, not being destroyed).
        internal bool InScene
        {
            get
            {
                for (var t = transformRef; ; t = t.parentT)
                {
                    if (t.go.dying || t.go.destroyed) return false;
                    if (t.parentT == null) return t.go.inRoots;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            // Returns the existing Transform, where Unity refuses a second Transform, logs an
            // error and returns null.
            if (type == typeof(Transform)) return transformRef;
            if (type == typeof(RectTransform))
            {
                if (!(transformRef is RectTransform)) SwapToRect();
                return transformRef;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in req.types)
                {
                    if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.Attach(this, c);
            if (c is MonoBehaviour mb) Engine.RefreshBehaviour(mb);
            return c;
        }

        // Replaces the plain Transform by a RectTransform that takes over its place and state.
        internal void SwapToRect()
        {
            var old = transformRef;
            var rt = new RectTransform();
            rt.go = this;
            rt.CopyStateFrom(old);
            rt.parentT = old.parentT;
            rt.children = old.children;
            foreach (var child in rt.children) child.parentT = rt;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            components[0] = rt;
            transformRef = rt;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (!c.destroyed && c is T t) return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
            {
                if (!c.destroyed && c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.components)
            {
                if (!c.destroyed && c is T t) list.Add(t);
            }
            foreach (var child in go.transformRef.children) Collect(child.go, includeInactive, list);
        }

        public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, null, false, options); }

        // Active scene objects by name, or by path "A/B/C" from a root object.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            foreach (var root in Engine.Roots())
            {
                if (slash < 0)
                {
                    var found = FindActive(root, path);
                    if (found != null) return found;
                }
                else if (root.name == path.Substring(0, slash) && root.activeSelfFlag)
                {
                    var t = root.transformRef.Find(path.Substring(slash + 1));
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
            }
            return null;
        }

        static GameObject FindActive(GameObject go, string name)
        {
            if (!go.activeSelfFlag) return null;
            if (go.name == name) return go;
            foreach (var child in go.transformRef.children)
            {
                var found = FindActive(child.go, name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }

        public Transform transform { get { return go?.transformRef; } }

        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }

        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos, localScl = Vector3.one, localEuler;

        internal Transform()
        {
        }

        internal virtual void CopyStateFrom(Transform src)
        {
            localPos = src.localPos;
            localScl = src.localScl;
            localEuler = src.localEuler;
        }

        public Transform parent { get { return parentT; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            for (var x = p; x != null; x = x.parentT)
            {
                if (x == this)
                {
                    Debug.LogError("SetParent: the new parent is a child of " + name);
                    return;
                }
            }
            Vector3 wp = position, ws = lossyScale, we = eulerAngles;
            Engine.Link(this, p);
            if (worldPositionStays)
            {
                position = wp;
                localScl = p == null ? ws : Div(ws, p.lossyScale);
                // World rotation is kept by subtracting Euler angles per axis, which matches
                // Unity's quaternion composition only for rotation about a single axis.
                localEuler = p == null ? we : we - p.eulerAngles;
            }
            Engine.Refresh(go);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentT != null) t = t.parentT;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        // A child by name, or a path "a/b/c" through children; inactive objects included.
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT == null)
            {
                Engine.roots.Remove(go);
                Engine.roots.Insert(Math.Max(0, Math.Min(index, Engine.roots.Count)), go);
                return;
            }
            var list = parentT.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

        // World values compose parent position and lossy scale; rotation is ignored.
        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.position + Vector3.Scale(parentT.lossyScale, localPos); }
            set { localPos = parentT == null ? value : Div(value - parentT.position, parentT.lossyScale); }
        }

        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); } }

        public Vector3 eulerAngles
        {
            // Parent and local angles are summed without wrapping, while Unity reports eulerAngles
            // in the range 0 to 360.
            get { return parentT == null ? localEuler : parentT.eulerAngles + localEuler; }
            set { localEuler = parentT == null ? value : value - parentT.eulerAngles; }
        }

        /// <summary>
        /// Adds axis * angle to the local Euler angles; Unity rotates by a quaternion about the
        /// normalized axis in local space, so a combined rotation or an axis such as (0, 2, 0)
        /// gives other results.
        /// </summary>
        public void Rotate(Vector3 axis, float angle) { localEuler += axis * angle; }

        /// <summary>
        /// Enumerates a copy taken at the call; Unity's enumerator reads the live child list by
        /// index, so changing children inside a loop behaves differently.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);

        internal override void CopyStateFrom(Transform src)
        {
            base.CopyStateFrom(src);
            if (src is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                pivot = r.pivot;
            }
        }

        // The position of the pivot, kept in localPosition (as if the anchors were at the parent's pivot).
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb) Engine.RefreshBehaviour(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledCalled, started;

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null) Engine.StopCoroutines(this, routine, null);
        }

        public void StopAllCoroutines() { Engine.StopCoroutines(this, null, null); }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
