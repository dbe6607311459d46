// Stand-in for Unity's serialization: which fields are serialized, blank placeholders for unset references
// (standing in for prefabs and art), Instantiate's copy of serialized state, and JSON with Unity's field rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class Serialized
    {
        private const int MaxPlaceholderDepth = 3;
        /// <summary>
        /// Nested plain-data classes stop at 7 levels here, while Unity's serializer stops at 10.
        /// </summary>
        private const int MaxDataDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (FieldCache.TryGetValue(type, out var cached)) return cached;
            var result = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(EngineLoop.AnyInstance | BindingFlags.DeclaredOnly))
                {
                    // Compiler-generated backing fields are skipped even with [field:
                    // SerializeField], which Unity does serialize.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!Serializable(f.FieldType)) continue;
                    result.Insert(0, f);
                }
            }
            return FieldCache[type] = result.ToArray();
        }

        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // Nested collections such as List<List<int>> or int[][] pass this check, though Unity
            // does not serialize them.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            if (t.IsGenericType && !t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly && t.IsValueType;
        }

        private static bool IsPlainData(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
            && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && t.IsDefined(typeof(SerializableAttribute), false)
            && t.GetConstructor(EngineLoop.AnyInstance, null, Type.EmptyTypes, null) != null;

        // --- defaults and placeholders ---

        internal static void FillDefaults(object owner, int depth)
        {
            var component = owner as Component;
            var prefabs = owner is ScriptableObject || owner is MonoBehaviour mb && mb.SerializedReferencesArePrefabs;
            foreach (var f in Fields(owner.GetType()))
            {
                var value = f.GetValue(owner);
                if (value != null)
                {
                    if (IsPlainData(f.FieldType)) FillData(value, component, prefabs, depth, 1);
                    continue;
                }
                value = Default(f.FieldType, f.Name, component, prefabs, depth, 1);
                if (value != null) f.SetValue(owner, value);
            }
        }

        private static void FillData(object data, Component owner, bool prefabs, int depth, int level)
        {
            foreach (var f in Fields(data.GetType()))
            {
                var value = f.GetValue(data);
                if (value == null)
                {
                    value = Default(f.FieldType, f.Name, owner, prefabs, depth, level + 1);
                    if (value != null) f.SetValue(data, value);
                }
                else if (IsPlainData(f.FieldType) && level < MaxDataDepth) FillData(value, owner, prefabs, depth, level + 1);
            }
        }

        private static object Default(Type type, string fieldName, Component owner, bool prefabs, int depth, int level)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (IsPlainData(type))
            {
                if (level >= MaxDataDepth) return null;
                var data = Activator.CreateInstance(type, true);
                FillData(data, owner, prefabs, depth, level);
                return data;
            }
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return depth < MaxPlaceholderDepth ? Resources.Load(type.Name, type) ?? Blank(type, fieldName, depth) : null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                return depth < MaxPlaceholderDepth ? Placeholder(type, Clean(fieldName), owner, prefabs, depth + 1) : null;
            return Blank(type, Clean(fieldName), depth);
        }

        internal static string Clean(string fieldName) => (fieldName.StartsWith("m_") ? fieldName.Substring(2) : fieldName).TrimStart('_');

        internal static Object Blank(Type type, string name, int depth)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = name;
                FillDefaults(so, depth + 1);
                return so;
            }
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        /// <summary>A blank object holding a component of the given type: a child of the owner, or a prefab.</summary>
        internal static Object Placeholder(Type type, string name, Component owner, bool asset, int depth)
        {
            GameObject go;
            if (asset || owner == null) go = new GameObject(name, true);
            else
            {
                go = new GameObject(name);
                go.transform.SetParent(owner.transform, false);
            }
            if (type == typeof(GameObject)) return go;
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            return go.AddComponent(type, depth);
        }

        // --- Instantiate ---

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3 position, Quaternion rotation, bool setPose = false)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var sourceGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                var root = new GameObject(sourceGo.name + "(Clone)", true);
                CopyStructure(sourceGo, root, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                root.IsAsset = false;
                if (parent != null) root.transform.SetParent(parent, worldSpace);
                else EngineLoop.AddRoot(root);
                if (setPose) root.transform.SetPositionAndRotation(position, rotation);
                EngineLoop.CloneAdded(root);
                return map[original];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            copy.name = original.name + "(Clone)";
            CopyFields(original, copy, new Dictionary<Object, Object>());
            return copy;
        }

        private static void CopyStructure(GameObject source, GameObject target, Dictionary<Object, Object> map)
        {
            map[source] = target;
            map[source.transform] = target.transform;
            target.tag = source.tag;
            target.layer = source.layer;
            if (!source.activeSelf) target.SetActive(false);
            var st = (RectTransform)source.transform;
            var tt = (RectTransform)target.transform;
            tt.localPosition = st.localPosition;
            tt.localRotation = st.localRotation;
            tt.localScale = st.localScale;
            tt.sizeDelta = st.sizeDelta;
            foreach (var child in st.Children.ToArray())
            {
                var go = new GameObject(child.name);
                go.transform.SetParent(tt, false);
                CopyStructure(child.gameObject, go, map);
            }
            foreach (var c in source.Components.ToArray())
            {
                if (c is Transform || c.Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                target.AddClonedComponent(copy);
                if (c is Behaviour b && !b.enabled) ((Behaviour)copy).SetEnabledQuietly(false);
                map[c] = copy;
            }
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int level = 0)
        {
            foreach (var f in Fields(source.GetType()))
                f.SetValue(target, Map(f.GetValue(source), map, level));
            if (source is ICloneableState state) state.CopyStateTo(target);
        }

        private static object Map(object value, Dictionary<Object, Object> map, int level)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (var i = 0; i < a.Length; i++) array.SetValue(Map(a.GetValue(i), map, level), i);
                    return array;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Map(item, map, level));
                    return copy;
            }
            var type = value.GetType();
            if (type.IsValueType || level >= MaxDataDepth || !IsPlainData(type)) return value;
            var data = Activator.CreateInstance(type, true);
            CopyFields(value, data, map, level + 1);
            return data;
        }

        // --- JSON with Unity's field rules ---

        internal static readonly JsonSerializerSettings Json = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = { new ObjectReferenceConverter() }
        };

        private class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                Fields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                // As Unity: a string is never null in its JSON, it is written as "".
                if (p.PropertyType == typeof(string)) p.ValueProvider = new EmptyForNull(p.ValueProvider);
                return p;
            }

            private class EmptyForNull : IValueProvider
            {
                private readonly IValueProvider _inner;

                public EmptyForNull(IValueProvider inner) => _inner = inner;

                public object GetValue(object target) => _inner.GetValue(target) ?? string.Empty;

                public void SetValue(object target, object value) => _inner.SetValue(target, value);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                // As Unity: a class without a parameterless constructor is made without running one.
                if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    contract.DefaultCreator = objectType.GetConstructor(EngineLoop.AnyInstance, null, Type.EmptyTypes, null) != null
                        ? () => Activator.CreateInstance(objectType, true)
                        : () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                return contract;
            }
        }

        /// <summary>A reference to another asset is written as its name and read by loading that asset.</summary>
        private class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.String)
                    return (string)reader.Value == "." ? Resources.Own(objectType) : Resources.Load((string)reader.Value, objectType);
                if (reader.TokenType == JsonToken.StartObject && (objectType == typeof(GameObject) || typeof(Component).IsAssignableFrom(objectType)))
                {
                    var field = reader.Path.Substring(reader.Path.LastIndexOf('.') + 1).Split('[')[0];
                    return Resources.Child(Newtonsoft.Json.Linq.JObject.Load(reader), Clean(field), objectType);
                }
                if (reader.TokenType == JsonToken.StartObject && typeof(ScriptableObject).IsAssignableFrom(objectType))
                {
                    var so = ScriptableObject.CreateInstance(objectType);
                    serializer.Populate(reader, so);
                    (so as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                    return so;
                }
                serializer.Deserialize(reader);
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                writer.WriteValue(((Object)value).name);
        }
    }

    /// <summary>A stand-in type whose runtime state Instantiate copies beside its serialized fields.</summary>
    internal interface ICloneableState
    {
        void CopyStateTo(object target);
    }
}
