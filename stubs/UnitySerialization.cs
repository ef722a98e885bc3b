// Stand-in for Unity's serialization (UnityEngine): Instantiate's copy, JsonUtility and Resources.
// Both follow one rule for what is kept: public and [SerializeField] fields, [Serializable] classes,
// arrays and lists. Resources.Add is the stand-in's own call for the host's prefabs and art.
// Written from the game's calls; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
    internal static class Serialization {
        private static readonly Dictionary<Type, FieldInfo[]> fieldsByType = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] Fields(Type type) {
            if (fieldsByType.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                                && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
            return fieldsByType[type] = list.ToArray();
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        private static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        /// <summary>
        /// Copies the tree; references to objects inside it point at their copies. The copy wakes
        /// as a live object even when the original is an asset.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent) {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(original, map);
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            copy.name = original.name + "(Clone)";
            copy.transform.SetParentLocal(parent);
            if (copy.activeInHierarchy) Engine.Activate(copy, true);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map) {
            var copy = new GameObject(original.name, original.transform is RectTransform ? new[] {typeof(RectTransform)} : new Type[0]) {
                tag = original.tag, layer = original.layer, active = original.active
            };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components.Where(c => c is not Transform))
                map[c] = copy.Attach((Component) Activator.CreateInstance(c.GetType()));
            foreach (Transform child in original.transform)
                CloneTree(child.gameObject, map).transform.SetParentLocal(copy.transform);
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
            foreach (var f in Fields(from.GetType())) {
                if (Copy(f.GetValue(from), f.FieldType, map, out var value)) f.SetValue(to, value);
            }
        }

        private static bool Copy(object value, Type type, Dictionary<Object, Object> map, out object copy) {
            copy = value;
            // A null reference field stays null in the copy, even one of a [Serializable] class;
            // Unity's serializer gives such a field a new instance of its class instead.
            if (value == null || value is string || type.IsValueType) return true;
            if (value is Object o) {
                copy = map.TryGetValue(o, out var mapped) ? mapped : o;
                return true;
            }
            if (value is IList list && (type.IsArray || IsList(type))) {
                var elementType = ElementType(type);
                var items = list.Cast<object>().Select(v => Copy(v, elementType, map, out var c) ? c : null).ToList();
                copy = type.IsArray ? ToArray(items, elementType) : ToList(items, type);
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute))) return false;
            // The copy keeps the value's runtime class; Unity's serializer, without
            // [SerializeReference], rebuilds it as the field's declared class.
            copy = Activator.CreateInstance(value.GetType());
            CopyFields(value, copy, map);
            return true;
        }

        private static Array ToArray(List<object> items, Type elementType) {
            var array = Array.CreateInstance(elementType, items.Count);
            for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
            return array;
        }

        private static IList ToList(List<object> items, Type listType) {
            var list = (IList) Activator.CreateInstance(listType);
            items.ForEach(item => list.Add(item));
            return list;
        }

        internal static void Fill(object target, JsonElement json) {
            var fields = Fields(target.GetType());
            foreach (var property in json.EnumerateObject()) {
                var field = fields.FirstOrDefault(f => f.Name == property.Name);
                field?.SetValue(target, Read(property.Value, field.FieldType));
            }
        }

        /// <summary>
        /// A string where an Object is expected is a resource path; an object is an inline instance.
        /// Enums take their name or their number.
        /// </summary>
        private static object Read(JsonElement json, Type type) {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return json.GetString();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type == typeof(int)) return json.GetInt32();
            if (type == typeof(float)) return json.GetSingle();
            if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
            if (typeof(Object).IsAssignableFrom(type) && json.ValueKind == JsonValueKind.String)
                return Resources.Load(json.GetString(), type);
            if (type.IsArray || IsList(type)) {
                var items = json.EnumerateArray().Select(e => Read(e, ElementType(type))).ToList();
                return type.IsArray ? ToArray(items, ElementType(type)) : ToList(items, type);
            }
            var instance = Activator.CreateInstance(type);
            Fill(instance, json);
            return instance;
        }
    }

    public static class JsonUtility {
        public static void FromJsonOverwrite(string json, object objectToOverwrite) {
            using var document = JsonDocument.Parse(json);
            Serialization.Fill(objectToOverwrite, document.RootElement);
        }
    }

    public static class Resources {
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>
        /// The stand-in's own call: the host adds a prefab or an art object under a path. A game
        /// object added so becomes an asset.
        /// </summary>
        public static void Add(string path, Object asset) {
            if (asset is GameObject go) go.isAsset = true;
            loaded[path] = asset;
        }

        /// <summary>Else fills a new T from Resources/path.json beside the program.</summary>
        public static T Load<T>(string path) where T : Object => (T) Load(path, typeof(T));

        internal static Object Load(string path, Type type) {
            if (loaded.TryGetValue(path, out var asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            var obj = (Object) Activator.CreateInstance(type);
            obj.name = Path.GetFileName(path);
            loaded[path] = obj;
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), obj);
            return obj;
        }
    }
}
