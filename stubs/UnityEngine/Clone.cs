// Stand-in for the Unity engine (UnityEngine): Object.Instantiate (clones a hierarchy, copies serialized fields, remaps references).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Cloner
    {
        // The engine's own component classes: all their fields are copied, not only the serialized ones.
        static readonly HashSet<Type> engineTypes = new HashSet<Type>
        {
            typeof(Camera), typeof(Canvas), typeof(AudioSource), typeof(Renderer), typeof(SpriteRenderer),
            typeof(UIBehaviour), typeof(Graphic), typeof(MaskableGraphic), typeof(Text), typeof(Image),
            typeof(Selectable), typeof(Button), typeof(Toggle), typeof(InputField), typeof(CanvasScaler),
            typeof(LayoutGroup), typeof(GridLayoutGroup), typeof(EventTrigger)
        };

        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool hasParent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return original.ShallowCopy();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Engine.deferDepth++;
            try
            {
                root = CloneTree(srcGo, map);
                root.name = srcGo.name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                }
                Transform t = root.transformRef, src = srcGo.transformRef;
                if (!hasParent || parent == null || worldPositionStays)
                {
                    t.localPos = src.position;
                    t.localScl = src.lossyScale;
                    t.localEuler = src.eulerAngles;
                }
                if (hasParent && parent != null)
                {
                    if (worldPositionStays) t.SetParent(parent, true);
                    else Engine.Link(t, parent);
                }
            }
            finally
            {
                Engine.deferDepth--;
            }
            Engine.Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            if (src.transformRef is RectTransform) go.SwapToRect();
            go.transformRef.CopyStateFrom(src.transformRef);
            map[src] = go;
            map[src.transformRef] = go.transformRef;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                // A new instance, so fields that are not copied keep their initializers.
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabledFlag;
                Engine.Attach(go, copy);
                map[c] = copy;
            }
            foreach (var child in src.transformRef.children) Engine.Link(CloneTree(child.go, map).transformRef, go.transformRef);
            return go;
        }

        static void CopyFields(Component src, Object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool all = engineTypes.Contains(t);
                foreach (var f in t.GetFields(Declared))
                {
                    if (all ? !f.IsInitOnly : Serialized(f)) f.SetValue(dst, Copy(f.GetValue(src), map, 0));
                }
            }
        }

        // Unity's rule: public or [SerializeField], not [NonSerialized], not readonly, of a serializable type.
        static bool Serialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                && Serializable(f.FieldType, true);
        }

        static bool Serializable(Type t, bool collection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return collection && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return collection && Serializable(t.GetGenericArguments()[0], false);
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            return IsPlainSerializable(t);
        }

        static bool IsPlainSerializable(Type t)
        {
            // A [Serializable] class counts only when it is declared in the assembly that declares
            // Object. Fields of such classes from other assemblies are therefore not copied and
            // keep their initializers, while Unity copies [Serializable] classes of the game's own
            // scripts whatever their assembly.
            return t.Assembly == typeof(Object).Assembly && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Objects inside the cloned hierarchy become their counterparts; collections and [Serializable] classes are new copies.
        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is UnityEventBase ev) return ev.CloneFor(map);
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) r.Add(Copy(e, map, depth));
                return r;
            }
            // From depth 8 on, a [Serializable] class instance is not copied, and the line after
            // this block hands the same instance to both the original and the clone. Unity's
            // serializer goes ten levels deep instead and never shares such an instance between
            // the two.
            if (depth < 8 && IsPlainSerializable(t))
            {
                var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                var r = t.IsValueType || ctor == null ? RuntimeHelpers.GetUninitializedObject(t) : ctor.Invoke(null);
                for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                {
                    foreach (var f in bt.GetFields(Declared))
                    {
                        if (Serialized(f)) f.SetValue(r, Copy(f.GetValue(v), map, depth + 1));
                    }
                }
                return r;
            }
            return v;
        }
    }
}
