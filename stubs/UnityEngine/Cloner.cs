// A plain stand-in of the Unity engine's Instantiate: a deep copy of a hierarchy in which each
// component's serialized fields (public or [SerializeField], not static, not [NonSerialized]) are
// copied, and references to objects inside the copied hierarchy point at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObjects(source, map);
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            Transform t = copy.transform;
            t.localPosition = position ?? source.transform.position;
            t.localRotation = rotation ?? source.transform.rotation;
            Host.Refresh(copy);
            return map[original];
        }

        static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            var t = copy.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (source.transform is RectTransform rect) ((RectTransform)t).sizeDelta = rect.sizeDelta;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                if (child.destroyed) continue;
                var childCopy = CopyObjects(child.gameObject, map).transform;
                childCopy.ParentSilently(t);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Transform) return;
            if (from is Behaviour b) ((Behaviour)to).SetEnabledSilently(b.enabled);
            bool engine = IsEngineType(from.GetType());
            for (Type type = from.GetType(); type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (engine ? (field.Attributes & FieldAttributes.NotSerialized) == 0 : Serialized(field))
                        Set(field, to, field.GetValue(from), map);
        }

        static bool IsEngineType(Type type) { return type.Namespace != null && type.Namespace.StartsWith("UnityEngine"); }

        static bool Serialized(FieldInfo field)
        {
            return (field.Attributes & FieldAttributes.NotSerialized) == 0 && !field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField), true));
        }

        static void Set(FieldInfo field, object target, object value, Dictionary<Object, Object> map)
        {
            if (Copy(value, field.FieldType, map, 0, out object copied)) field.SetValue(target, copied);
        }

        /// <summary>False where the engine would not serialize the value, so the copy keeps its own.</summary>
        static bool Copy(object value, Type type, Dictionary<Object, Object> map, int depth, out object copied)
        {
            copied = value;
            if (value == null) return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out var mapped)) copied = mapped;
                return true;
            }
            Type actual = value.GetType();
            // A [Serializable] struct of the game's is copied field by field, like a class.
            if (actual.IsPrimitive || actual.IsEnum || value is string || (actual.IsValueType && (IsEngineType(actual) || !actual.IsDefined(typeof(SerializableAttribute), false)))) return true;
            if (depth > 8) return false;
            if (value is Array array)
            {
                var result = Array.CreateInstance(actual.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (Copy(array.GetValue(i), actual.GetElementType(), map, depth + 1, out var e)) result.SetValue(e, i);
                copied = result;
                return true;
            }
            if (actual.IsGenericType && actual.GetGenericTypeDefinition() == typeof(List<>))
            {
                var result = (IList)Activator.CreateInstance(actual);
                foreach (var item in (IList)value)
                    result.Add(Copy(item, actual.GetGenericArguments()[0], map, depth + 1, out var e) ? e : null);
                copied = result;
                return true;
            }
            if (IsEngineType(actual)) return true;
            if (!actual.IsDefined(typeof(SerializableAttribute), false)) return false;
            // Like the engine's serializer, a class without a parameterless constructor is made without one.
            object instance = actual.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(actual, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(actual);
            foreach (var field in actual.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (Serialized(field) && Copy(field.GetValue(value), field.FieldType, map, depth + 1, out var f))
                    field.SetValue(instance, f);
            copied = instance;
            return true;
        }
    }
}
