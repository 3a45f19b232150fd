// Stands in for engine extras the project names: UnityEngine.Rendering (CommandBuffer,
// ShadowCastingMode), the URP camera data of UnityEngine.Rendering.Universal, GraphicsBuffer,
// UnityEngine.Profiling, UnityEngine.Assertions, UnityEngine.Tilemaps and UnityEngine.U2D.
// Rendering and profiling are plain holders; a failed assertion logs, as Unity's Assert does by
// default; a sprite atlas hands out blank sprites named as asked.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A GPU buffer; only named here (`using static`), nothing is drawn.</summary>
    public sealed class GraphicsBuffer { }
}

namespace UnityEngine.Rendering
{
    public class CommandBuffer { }
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Rendering.Universal
{
    public enum CameraRenderType { Base, Overlay }

    /// <summary>URP's per-camera data: whether the camera is a base or an overlay, and its stack.</summary>
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public CameraRenderType renderType { get; set; }
        public List<Camera> cameraStack { get; } = new List<Camera>();
    }

    public static class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            var data = camera.gameObject.GetComponent<UniversalAdditionalCameraData>();
            return data != null ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) Debug.LogError("Assertion failed. Value was False" + (message != null ? "\n" + message : ""));
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public class Tilemap : Component { }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        /// <summary>The stand-in atlas packs no sprites; asked by name it gives a blank sprite of that name.</summary>
        public int spriteCount => 0;
        public int GetSprites(Sprite[] sprites) => 0;
        public Sprite GetSprite(string name) => Sprite.Blank(name);
    }

    public static class SpriteAtlasManager
    {
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
    }
}
