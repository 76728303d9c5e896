// Stand-in for Unity's serializer: default values of serialized fields, Instantiate cloning and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                list.AddRange(t.GetFields(Flags).Where(IsSerialized));
            return fieldCache[type] = list.ToArray();
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && !t.IsGenericType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        internal static void InitDefaults(object obj) { InitDefaults(obj, 0); }
        static void InitDefaults(object obj, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (f.GetValue(obj) != null) continue;
                var t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray && t.GetArrayRank() == 1) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (IsSerializableClass(t) && t != obj.GetType())
                {
                    try { v = Activator.CreateInstance(t, true); } catch { }
                    if (v != null) InitDefaults(v, depth + 1);
                }
                if (v != null) f.SetValue(obj, v);
            }
        }
    }

    internal static class Cloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.ShallowClone();
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) Runtime.assets.Add(copy);
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Runtime.BeginBuild();
            GameObject clone;
            try
            {
                clone = CloneTree(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
                foreach (var kv in map.ToArray()) // a button's listeners on objects inside the prefab follow to the clone, as persistent ones do
                    if (kv.Key is UI.Button sb) ((UI.Button)kv.Value).onClick.CopyCalls(sb.onClick, o => map.TryGetValue(o, out var m) ? m : null);
                var t = clone.transform;
                if (parent != null) t.SetParent(parent, false);
                if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
                else if (parent != null && worldSpace) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
            }
            finally { Runtime.EndBuild(); }
            return original is Component c ? (Object)map[c] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            map[src] = go;
            go.layer = src.layer; go.tag = src.tag; go.isStatic = src.isStatic;
            go.activeSelfField = src.activeSelfField;
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                var nc = go.AddComponentInternal(c.GetType(), false);
                if (c is Transform st) { var nt = (Transform)nc; nt.localPosition = st.localPosition; nt.localRotation = st.localRotation; nt.localScale = st.localScale; }
                if (c is Behaviour b) ((Behaviour)nc).enabledField = b.enabledField;
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentField = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsInitOnly) continue;
                    if (!engine && !SerializedFields.IsSerialized(f)) continue;
                    if (engine && typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map, 0, !engine));
                }
            }
        }

        static object Copy(object v, Dictionary<object, object> map, int depth, bool deep)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || !deep || depth > 7) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, depth + 1, deep), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(Copy(e, map, depth + 1, deep));
                return nl;
            }
            if (SerializedFields.IsSerializableClass(t))
            {
                var n = Activator.CreateInstance(t, true);
                foreach (var f in SerializedFields.Fields(t)) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1, deep));
                return n;
            }
            return v;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, 0);
            return sb.ToString();
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var obj = Activator.CreateInstance(type, true);
            using (var doc = JsonDocument.Parse(json)) obj = Fill(obj, doc.RootElement);
            return obj;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (var doc = JsonDocument.Parse(json)) Fill(objectToOverwrite, doc.RootElement);
        }

        static IEnumerable<FieldInfo> JsonFields(Type t)
        {
            var list = new List<FieldInfo>();
            for (var x = t; x != null && x != typeof(object) && x != typeof(ValueType) && x != typeof(MonoBehaviour) && x != typeof(ScriptableObject); x = x.BaseType)
                list.InsertRange(0, x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(SerializedFields.IsSerialized));
            return list;
        }

        static void WriteObject(StringBuilder sb, object obj, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (var f in JsonFields(obj.GetType()))
            {
                var v = f.GetValue(obj);
                if (!Writable(f.FieldType)) continue;
                if (!first) sb.Append(',');
                first = false;
                sb.Append('"').Append(f.Name).Append("\":");
                WriteValue(sb, v, f.FieldType, depth + 1);
            }
            sb.Append('}');
        }
        static bool Writable(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || t.IsArray
                || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || t.IsDefined(typeof(SerializableAttribute), false)
                || typeof(Object).IsAssignableFrom(t);
        }
        static void WriteValue(StringBuilder sb, object v, Type t, int depth)
        {
            if (t == typeof(string)) { sb.Append(JsonSerializer.Serialize((string)v ?? "")); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture)); return; }
            if (t == typeof(float)) { sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (typeof(Object).IsAssignableFrom(t)) { sb.Append("{\"instanceID\":").Append(v is Object o && o ? o.GetInstanceID() : 0).Append('}'); return; }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (v != null) foreach (var e in (IEnumerable)v) { if (!first) sb.Append(','); first = false; WriteValue(sb, e, et, depth + 1); }
                sb.Append(']');
                return;
            }
            if (v == null) v = Activator.CreateInstance(t, true);
            if (depth > 10) { sb.Append("{}"); return; }
            WriteObject(sb, v, depth);
        }

        static object Fill(object obj, JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object) return obj;
            foreach (var f in JsonFields(obj.GetType()))
                if (e.TryGetProperty(f.Name, out var p)) f.SetValue(obj, Read(p, f.FieldType, f.GetValue(obj)));
            return obj;
        }
        static object Read(JsonElement e, Type t, object current)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : current;
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return current;
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => Read(x, et, et.IsValueType ? Activator.CreateInstance(et) : null)).ToList() : new List<object>();
                if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var i in items) l.Add(i);
                return l;
            }
            var o = current ?? Activator.CreateInstance(t, true);
            return Fill(o, e);
        }
    }
}
