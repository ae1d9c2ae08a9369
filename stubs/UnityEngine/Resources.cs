// Stand-in for the Unity engine (not rebuilt): Resources.Load reads the game's JSON assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Load reads <c>Resources/&lt;path&gt;.json</c> beside the program into one instance per path:
    /// <c>{"$type": "Full.TypeName", "Field": value, "Asset": {"$ref": "Other/Path"}}</c>.
    /// Fields are set as Unity serializes them; the asset's name is its path. A missing sprite,
    /// texture or clip is a blank placeholder.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();

        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (Cache.TryGetValue(path, out Object cached) && cached)
            {
                return cached;
            }

            string file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file))
            {
                // A file that is not there gives null here only for types other than Sprite,
                // Texture or VideoClip. Unity's Resources.Load gives null for any missing asset,
                // but for those three types this stub returns a new blank instance named after the
                // path and caches it.
                if (!typeof(Sprite).IsAssignableFrom(type) && !typeof(Texture).IsAssignableFrom(type) && !typeof(Video.VideoClip).IsAssignableFrom(type))
                {
                    return null;
                }

                var blank = (Object)Activator.CreateInstance(type, true);
                blank.name = path;
                return Cache[path] = blank;
            }

            JObject json = JObject.Parse(File.ReadAllText(file));
            Type assetType = json["$type"] is JToken typeName ? FindType((string)typeName) : type;
            json.Remove("$type");
            var asset = (Object)Activator.CreateInstance(assetType, true);
            asset.name = path;
            Cache[path] = asset;
            using (JsonReader reader = json.CreateReader())
            {
                Serializer.Populate(reader, asset);
            }

            Engine.SendMessage(asset, "Awake");
            Engine.SendMessage(asset, "OnEnable");
            return asset;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.AllObjects.OfType<T>().ToArray();

        /// <summary>
        /// Nothing is freed, and the operation comes back already done with progress 1. Unity's
        /// unload finishes over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { progress = 1f, isDone = true };

        internal static Type FindType(string fullName) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null)
            ?? throw new InvalidOperationException("Unknown asset type " + fullName);

        /// <summary>Reads fields as Unity serializes them, and asset references as {"$ref": path}.</summary>
        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            Converters = { new AssetReferenceConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        });

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    IEnumerable<MemberInfo> members = t.GetFields(flags)
                        .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        .Cast<MemberInfo>()
                        .Concat(t.GetProperties(flags).Where(p => p.IsDefined(typeof(SerializeField), true) && p.GetIndexParameters().Length == 0));
                    foreach (MemberInfo member in members)
                    {
                        if (properties.Any(p => p.PropertyName == member.Name))
                        {
                            continue;
                        }

                        JsonProperty property = CreateProperty(member, memberSerialization);
                        property.PropertyName = member.Name;
                        property.Readable = true;
                        property.Writable = true;
                        property.Ignored = false;
                        if (member is PropertyInfo info && info.SetMethod == null)
                        {
                            FieldInfo backing = t.GetField($"<{info.Name}>k__BackingField", flags);
                            property.ValueProvider = backing != null ? new ReflectionValueProvider(backing) : property.ValueProvider;
                        }

                        properties.Add(property);
                    }
                }

                return properties;
            }
        }

        private sealed class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                return token.Type == JTokenType.Null ? null : Load((string)token["$ref"], objectType);
            }

            public override bool CanWrite => false;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }
}
