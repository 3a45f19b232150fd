// Stands in for UnityEngine.Input (+Touch), PlayerPrefs (kept in a JSON file under Application.persistentDataPath),
// SystemInfo, LayerMask, RectTransformUtility and the Android bridge (AndroidJavaClass: a plain stand-in with no
// Java side; calls are logged).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }
    /// <summary>Input: no device here. The state is what the host set with SetMouse; a press/release edge
    /// (Down/Up) holds for the frame after the change.</summary>
    public static class Input
    {
        static Vector3 s_Mouse;
        static readonly bool[] s_Buttons = new bool[3];
        static readonly long[] s_ButtonFrame = new long[3];

        /// <summary>Stand-in: the host moves the pointer and presses/releases mouse button 0.</summary>
        public static void SetMouse(Vector3 position, bool pressed)
        {
            s_Mouse = position;
            if (s_Buttons[0] != pressed) { s_Buttons[0] = pressed; s_ButtonFrame[0] = EngineLoop.FrameCount + 1; }
        }

        public static Vector3 mousePosition => s_Mouse;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && s_Buttons[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && s_Buttons[button] && s_ButtonFrame[button] == EngineLoop.FrameCount;
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && !s_Buttons[button] && s_ButtonFrame[button] == EngineLoop.FrameCount;
        /// <summary>
        /// Only mouse buttons count in this stub; Unity's anyKey also covers every keyboard key.
        /// </summary>
        public static bool anyKey => s_Buttons.Any(b => b);
        /// <summary>
        /// Only a fresh press of mouse button 0 counts here; Unity's anyKeyDown covers any key or
        /// mouse button pressed this frame.
        /// </summary>
        public static bool anyKeyDown => GetMouseButtonDown(0);
    }

    /// <summary>PlayerPrefs kept in Application.persistentDataPath/PlayerPrefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Data;
        static readonly object s_Lock = new object();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Data
        {
            get
            {
                if (s_Data != null) return s_Data;
                s_Data = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                    {
                        var j = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(FilePath));
                        foreach (var p in j.Properties())
                        {
                            var v = p.Value;
                            s_Data[p.Name] = v.Type == Newtonsoft.Json.Linq.JTokenType.Integer ? (object)v.ToObject<int>()
                                : v.Type == Newtonsoft.Json.Linq.JTokenType.Float ? (object)v.ToObject<float>() : v.ToObject<string>();
                        }
                    }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable file " + FilePath + ": " + e.Message); }
                return s_Data;
            }
        }
        /// <summary>Stand-in: forget the cached values (after the host changes persistentDataPath).</summary>
        public static void Reload() { lock (s_Lock) s_Data = null; }
        /// <summary>
        /// Writes the file at once on every set; Unity keeps changes in memory and writes them on
        /// Save or when the application quits.
        /// </summary>
        static void Set(string key, object v) { lock (s_Lock) { Data[key] = v; Write(); } }
        static void Write()
        {
            var j = new Newtonsoft.Json.Linq.JObject();
            foreach (var kv in Data) j[kv.Key] = Newtonsoft.Json.Linq.JToken.FromObject(kv.Value);
            File.WriteAllText(FilePath, j.ToString());
        }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue) { lock (s_Lock) return Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue) { lock (s_Lock) return Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) { lock (s_Lock) return Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { lock (s_Lock) return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) { if (Data.Remove(key)) Write(); } }
        public static void DeleteAll() { lock (s_Lock) { Data.Clear(); Write(); } }
        public static void Save() { lock (s_Lock) Write(); }
    }

    public static class SystemInfo
    {
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// A fixed name in this stub; Unity reports the device's model.
        /// </summary>
        public static string deviceModel => "Stand-in Device";
        public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }

    /// <summary>Layers: the built-in names, and each other name asked for gets the next free layer (8..31),
    /// as if the project's layer list named it.</summary>
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];
        static LayerMask() { s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI"; }
        /// <summary>
        /// Unity gives -1 for a name that is not in the project's layer list.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Names)
            {
                int i = Array.IndexOf(s_Names, layerName);
                if (i >= 0) return i;
                for (i = 8; i < 32; i++) if (s_Names[i] == null) { s_Names[i] = layerName; return i; }
                return -1;
            }
        }
    }

    /// <summary>Screen/rect conversions: with no camera, screen pixels are world units (an overlay canvas).</summary>
    public static class RectTransformUtility
    {
        static bool ScreenToPlane(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 world)
        {
            if (cam == null) { world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z); return true; }
            var ray = cam.ScreenPointToRay(screenPoint);
            var n = rect.rotation * Vector3.back; var d = Vector3.Dot(ray.direction, n);
            if (Math.Abs(d) < 1e-6f) { world = Vector3.zero; return false; }
            var t = Vector3.Dot(rect.position - ray.origin, n) / d;
            world = ray.GetPoint(t); return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            if (ScreenToPlane(rect, screenPoint, cam, out var w)) { localPoint = rect.InverseTransformPoint(w); return true; }
            localPoint = Vector2.zero; return false;
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    /// <summary>Android bridge stand-in: there is no Java side here; calls are logged and answer the default.</summary>
    public class AndroidJavaClass
    {
        readonly string m_ClassName;
        public AndroidJavaClass(string className) { m_ClassName = className; }
        /// <summary>
        /// Only logs the class and method names here and ignores the arguments; Unity calls the
        /// static Java method.
        /// </summary>
        public void CallStatic(string methodName, params object[] args) => Debug.Log("[Android stand-in] " + m_ClassName + "." + methodName);
    }
}
