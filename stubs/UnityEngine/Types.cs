// Stand-in for the Unity engine (not rebuilt): value types, math, attributes and plain engine components.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector2Int
    {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
        public override string ToString() => $"({x}, {y})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    public struct LayerMask
    {
        public int value;
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
    }

    public static class Random
    {
        private static readonly System.Random Source = new System.Random();

        /// <summary>Upper bound exclusive.</summary>
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : Source.Next(minInclusive, maxExclusive);
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad = 0,
        BeforeSceneLoad = 1,
        SubsystemRegistration = 4,
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) => this.loadType = loadType;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// min and max are dropped here, while Unity's RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    /// <summary>Lower orders wake first when a scene's objects are awoken together.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) => this.order = order;
    }

    /// <summary>Missing art is a blank placeholder.</summary>
    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// This does nothing in this stub, while Unity's Release frees the texture's hardware
        /// resources.
        /// </summary>
        public void Release() { }
    }

    /// <summary>Keeps the global float properties set for every shader; nothing is drawn.</summary>
    public class Shader : Object
    {
        internal static readonly System.Collections.Generic.Dictionary<string, float> GlobalFloats = new System.Collections.Generic.Dictionary<string, float>();

        public static void SetGlobalFloat(string name, float value) => GlobalFloats[name] = value;
    }

    /// <summary>Level-of-detail group; the stand-in draws nothing, so there are no renderer bounds to fit.</summary>
    public class LODGroup : Component
    {
        public void RecalculateBounds()
        {
        }
    }

    public static class QualitySettings
    {
        internal static int Level;

        /// <summary>
        /// Only the index is stored, without a range check, and applyExpensiveChanges is ignored.
        /// Unity applies the quality settings of that level.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => Level = index;
    }

    public class Camera : Behaviour
    {
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public class TerrainData : Object
    {
        public Vector3 size { get; set; }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }
}
