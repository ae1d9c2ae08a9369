/*
 * Turns the roots of a save into one JSON document and back, with Newtonsoft.Json and itself
 * registered as the converter for every UnityEngine.Object, so object references become asset
 * paths, numbered objects or back-references. Write makes one instance per save, marks the live
 * roots and serializes each into "Roots" after "Meta". ReadMeta streams only up to "Meta", and
 * ReadRootEntries parses the whole file. To load, a caller builds an instance with a roots
 * provider and a factory and calls ReadRoot for each entry. The id table lives on that instance,
 * so a "$ref" resolves only if its "$id" entry was read earlier on the same instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace VM
{
    /// <summary>
    /// The save document {"Meta": {...}, "Roots": [...]}. Members are written as Unity serializes them
    /// (public or [SerializeField]; no delegates, readonly, [JsonIgnore] or [Inject] members); an asset
    /// as {"$asset": path}; a runtime ScriptableObject as {"$id": n, "$type": name, ...} the first time
    /// and {"$ref": n} after ("$root" marks the provider's roots); scene objects as null.
    /// </summary>
    internal sealed class VMSaveSerializer : JsonConverter
    {
        /// <summary>
        /// Shared by every instance; DefaultContractResolver caches a contract per type, so the
        /// member search below runs once per type.
        /// </summary>
        private static readonly UnityMembersResolver Resolver = new UnityMembersResolver();
        /// <summary>
        /// Filled by FindType and shared by all reads, so each type name is looked up in the
        /// assemblies once.
        /// </summary>
        private static readonly Dictionary<string, Type> TypesByName = new Dictionary<string, Type>();

        /// <summary>
        /// Ids start at 1 and follow write order; objects are matched by reference.
        /// </summary>
        private readonly Dictionary<Object, int> WrittenIds = new Dictionary<Object, int>(ReferenceEqualityComparer.Instance);
        /// <summary>
        /// Holds the objects read so far under their "$id", so later "$ref" values can resolve to
        /// them.
        /// </summary>
        private readonly Dictionary<int, Object> ReadObjects = new Dictionary<int, Object>();
        /// <summary>
        /// Used only when writing, to add "$root" to the roots.
        /// </summary>
        private readonly HashSet<Object> Roots = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        private readonly ISerializableRootsProvider RootsProvider;
        private readonly VMSerializableScriptableObject.VMGenericFactory Factory;
        private readonly JsonSerializer Serializer;

        /// <summary>
        /// For reading: roots fill the provider's fresh roots, other objects come from the factory.
        /// </summary>
        public VMSaveSerializer(ISerializableRootsProvider rootsProvider, VMSerializableScriptableObject.VMGenericFactory factory)
        {
            RootsProvider = rootsProvider;
            Factory = factory;
            // MaxDepth null removes Json.NET's nesting limit, so deep object trees are read and
            // written whole. TypeNameHandling.Auto adds a "$type" to plain values whose runtime
            // type differs from the declared one.
            Serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = Resolver,
                Converters = { this },
                TypeNameHandling = TypeNameHandling.Auto,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                MaxDepth = null,
            });
        }

        public static string Write(Dictionary<string, string> meta, IEnumerable<VMSerializableScriptableObject> roots)
        {
            // A fresh instance per save, so ids restart at 1 in each file. Write passes null for
            // the provider and factory because only reading uses them.
            var serializer = new VMSaveSerializer(null, null);
            // The lambda uses Unity's bool test, so null and destroyed roots are dropped.
            List<VMSerializableScriptableObject> liveRoots = roots.Where(root => root).ToList();
            // The roots are marked before anything is written. If root A has a member that holds
            // root B, then B is written inline inside A as id 2 with "$root". B's own entry in
            // Roots then becomes {"$ref": 2}.
            serializer.Roots.UnionWith(liveRoots);
            var document = new JObject
            {
                ["Meta"] = JObject.FromObject(meta),
                ["Roots"] = new JArray(liveRoots.Select(root => JToken.FromObject(root, serializer.Serializer))),
            };
            return document.ToString(Formatting.Indented);
        }

        /// <summary>
        /// Reads the "Meta" object only; null when the document has none.
        /// </summary>
        public static Dictionary<string, string> ReadMeta(string fullPath)
        {
            using (var reader = new JsonTextReader(File.OpenText(fullPath)) { MaxDepth = null })
            {
                while (reader.Read())
                {
                    // Depth 1 matches only a key of the top-level object, so a "Meta" member
                    // nested inside a root is passed over.
                    if (reader.TokenType == JsonToken.PropertyName && reader.Depth == 1 && (string)reader.Value == "Meta")
                    {
                        // Steps onto the value, so Deserialize reads the whole Meta object.
                        reader.Read();
                        return new JsonSerializer().Deserialize<Dictionary<string, string>>(reader);
                    }
                }
            }

            // The whole file was scanned without finding a top-level "Meta".
            return null;
        }

        /// <summary>
        /// Parses the whole file; throws when it is not a save.
        /// </summary>
        public static JArray ReadRootEntries(string fullPath)
        {
            using (var reader = new JsonTextReader(File.OpenText(fullPath)) { MaxDepth = null })
            {
                // A file whose "Roots" is missing or not an array throws here.
                return JObject.Load(reader)["Roots"] as JArray ?? throw new JsonSerializationException("the save has no Roots");
            }
        }

        public void ReadRoot(JToken entry)
        {
            // The result is dropped: a root fills the provider's object in place, and every other
            // object lives on through the references that reach it.
            entry.ToObject(typeof(VMSerializableScriptableObject), Serializer);
        }

        public override bool CanConvert(Type objectType)
        {
            // This also covers components and GameObjects, which WriteJson writes as null.
            return typeof(Object).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var obj = (Object)value;
            // Unity's bool test also turns destroyed objects into null.
            if (!obj || obj is Component || obj is GameObject)
            {
                writer.WriteNull();
            }
            else if (WrittenIds.TryGetValue(obj, out int id))
            {
                new JObject { ["$ref"] = id }.WriteTo(writer);
            }
            else if (VMSerializationAssetDatabase.IsAsset(obj))
            {
                // The name doubles as the Resources path, so ReadJson loads the same object back.
                // Assets are never written inline, even when they are in Roots.
                new JObject { ["$asset"] = obj.name }.WriteTo(writer);
            }
            else if (obj is ScriptableObject)
            {
                // The id is stored before the members are written, so a member that leads back to
                // this object writes {"$ref": id} instead of recursing.
                WrittenIds[obj] = id = WrittenIds.Count + 1;
                writer.WriteStartObject();
                writer.WritePropertyName("$id");
                writer.WriteValue(id);
                writer.WritePropertyName("$type");
                // The full name is what FindType resolves through Assembly.GetType when reading.
                writer.WriteValue(obj.GetType().FullName);
                if (Roots.Contains(obj))
                {
                    writer.WritePropertyName("$root");
                    writer.WriteValue(true);
                }

                foreach (JsonProperty property in GetProperties(obj.GetType()))
                {
                    writer.WritePropertyName(property.PropertyName);
                    serializer.Serialize(writer, property.ValueProvider.GetValue(obj), property.PropertyType);
                }

                writer.WriteEndObject();
            }
            else
            {
                // Other objects, such as a ScriptableObject subclass like a texture that is not a
                // Resources asset, are written as null.
                writer.WriteNull();
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loading the token consumes the value. A JSON null or any non-object value reads as
            // null.
            if (!(JToken.Load(reader) is JObject json))
            {
                return null;
            }

            if (json["$ref"] is JToken reference)
            {
                // Reading walks the same order in which WriteJson gave out ids, so a "$ref" can
                // only follow its "$id". Any other "$ref" throws.
                return ReadObjects.TryGetValue((int)reference, out Object known) ? known : throw new JsonSerializationException("unknown $ref " + reference);
            }

            if (json["$asset"] is JToken path)
            {
                // If the asset is missing or not of the declared member type, the member is set to
                // null.
                Object asset = Resources.Load((string)path, objectType);
                if (objectType.IsInstanceOfType(asset))
                {
                    return asset;
                }

                Debug.LogWarning("The save refers to a missing asset [" + path + "]");
                return null;
            }

            // A missing or unknown "$type", or one that is not a ScriptableObject, throws.
            Type type = FindType((string)json["$type"]);
            // Only roots ask the provider, which may return no object for the type.
            Object target = (bool?)json["$root"] == true ? RootsProvider.GetRoot(type) : null;
            if (!target)
            {
                if ((bool?)json["$root"] == true)
                {
                    Debug.LogWarning("The save has a root of type [" + type + "] without a fresh root; it is read aside");
                }

                target = Factory.CreateInstance(type);
            }

            // The object is registered before its members are read, so a member that refers back
            // to it resolves to this same object. A missing "$id" throws at the cast.
            ReadObjects[(int)json["$id"]] = target;
            foreach (JsonProperty property in GetProperties(type))
            {
                // Members absent from the JSON keep their current values, such as a fresh root's
                // defaults, and JSON keys with no matching member are ignored.
                if (json.TryGetValue(property.PropertyName, out JToken value))
                {
                    // The same serializer is passed on, so Object values nested in members come
                    // back through ReadJson.
                    property.ValueProvider.SetValue(target, value.ToObject(property.PropertyType, serializer));
                }
            }

            return target;
        }

        private static IEnumerable<JsonProperty> GetProperties(Type type)
        {
            // A type whose contract is not an object contract yields no members.
            return (Resolver.ResolveContract(type) as JsonObjectContract)?.Properties ?? Enumerable.Empty<JsonProperty>();
        }

        private static Type FindType(string name)
        {
            // A null name skips the cache. The search then finds nothing, and the check below
            // throws.
            if (name == null || !TypesByName.TryGetValue(name, out Type type))
            {
                // The first loaded assembly that knows the full name wins.
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => name == null ? null : a.GetType(name)).FirstOrDefault(t => t != null);
                if (!typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    throw new JsonSerializationException("unknown object type [" + name + "]");
                }

                // A name is cached only after it has passed the check.
                TypesByName[name] = type;
            }

            return type;
        }

        private sealed class UnityMembersResolver : DefaultContractResolver
        {
            /// <summary>
            /// DeclaredOnly gives each step of the loop only the members its own type declares.
            /// </summary>
            private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                // The loop walks from the most derived type to its bases and stops before
                // UnityEngine.Object, so engine members such as name are not written.
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    IEnumerable<MemberInfo> members = t.GetFields(Flags)
                        .Where(f => !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        .Cast<MemberInfo>()
                        .Concat(t.GetProperties(Flags).Where(p => p.IsDefined(typeof(SerializeField), true) && p.GetIndexParameters().Length == 0))
                        .Where(m => !new[] { typeof(NonSerializedAttribute), typeof(JsonIgnoreAttribute), typeof(InjectAttribute), typeof(InjectOptionalAttribute) }.Any(a => m.IsDefined(a, true)));
                    foreach (MemberInfo member in members)
                    {
                        // A get-only property is read and written through the field named
                        // <Name>k__BackingField. A get-only property without such a field is
                        // skipped.
                        bool getOnly = member is PropertyInfo info && info.SetMethod == null;
                        FieldInfo backing = getOnly ? t.GetField($"<{member.Name}>k__BackingField", Flags) : null;
                        // A name already taken by a more derived type shadows the base type's
                        // member.
                        if (properties.Any(p => p.PropertyName == member.Name) || getOnly && backing == null)
                        {
                            continue;
                        }

                        JsonProperty property = CreateProperty(member, memberSerialization);
                        property.PropertyName = member.Name;
                        // Forcing these on lets private fields and get-only properties be both
                        // written and read back.
                        property.Readable = property.Writable = true;
                        property.Ignored = false;
                        property.ValueProvider = backing != null ? new ReflectionValueProvider(backing) : property.ValueProvider;
                        properties.Add(property);
                    }
                }

                return properties;
            }
        }
    }
}
