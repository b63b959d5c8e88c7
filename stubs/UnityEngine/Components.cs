// A plain stand-in of the Unity engine's built-in components and assets (camera, rendering and
// sound as data only: nothing is drawn or heard), for running the scripts outside the engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                foreach (var cam in FindObjectsOfType<Camera>())
                    if (cam.enabled && cam.tag == "MainCamera") return cam;
                return null;
            }
        }

        public float aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }

        float HalfHeight(float depthFromCamera)
        {
            return orthographic ? orthographicSize : depthFromCamera * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeight(p.z);
            return new Vector3(p.x / (halfHeight * aspect) * 0.5f + 0.5f, p.y / halfHeight * 0.5f + 0.5f, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z);
            var p = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * p;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] bool ownMaterial;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        /// <summary>Like the engine, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = true;
            }
        }

        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public class Shader : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader) { name = "Material"; }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            scales = new Dictionary<string, Vector2>(source.scales);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Color GetColor(string property) { return colors.TryGetValue(property, out var c) ? c : Color.white; }
        public void SetColor(string property, Color value) { colors[property] = value; }
        public float GetFloat(string property) { return floats.TryGetValue(property, out var f) ? f : 0f; }
        public void SetFloat(string property, float value) { floats[property] = value; }
        public Vector2 GetTextureScale(string property) { return scales.TryGetValue(property, out var s) ? s : Vector2.one; }
        public void SetTextureScale(string property, Vector2 scale) { scales[property] = scale; }
        public Vector2 GetTextureOffset(string property) { return offsets.TryGetValue(property, out var o) ? o : Vector2.zero; }
        public void SetTextureOffset(string property, Vector2 offset) { offsets[property] = offset; }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public float pixelsPerUnit = 100f;

        public static Sprite Create(string name, Rect rect, float pixelsPerUnit)
        {
            return new Sprite { name = name, rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text) { this.text = text; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float minDistance = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] float startedAt;

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && clip != null && Time.realtimeSinceStartup - startedAt >= clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f))
                    playing = false;
                return playing && clip != null;
            }
        }

        public void Play()
        {
            playing = true;
            startedAt = Time.realtimeSinceStartup;
        }

        public void Stop() { playing = false; }
    }

    public class ParticleSystem : Component
    {
        /// <summary>How often Play was called, for a host to read.</summary>
        public int playCount;

        public void Play() { playCount++; }
    }

    public class Rigidbody : Component
    {
        public bool freezeRotation;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Canvas : Behaviour { }

    public class WWW
    {
        public readonly AudioClip audioClip;
        public bool isDone { get { return true; } }

        /// <summary>A file URL: reads the file at once; its clip is named after the file.</summary>
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            byte[] bytes = File.ReadAllBytes(path);
            int rate = bytes.Length > 44 ? BitConverter.ToInt32(bytes, 24) : 44100;
            int byteRate = bytes.Length > 44 ? BitConverter.ToInt32(bytes, 28) : 88200;
            int samples = byteRate > 0 ? (int)((long)(bytes.Length - 44) * rate / byteRate) : 0;
            audioClip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), Math.Max(samples, 1), 1, Math.Max(rate, 1), false);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>The screen point in the rectangle's local plane, as the camera sees it.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = screenPoint;
            if (cam != null)
            {
                float distance = Vector3.Dot(rect.position - cam.transform.position, cam.transform.forward);
                world = cam.ViewportToWorldPoint(new Vector3(
                    (screenPoint.x / Screen.width - cam.rect.x) / cam.rect.width,
                    (screenPoint.y / Screen.height - cam.rect.y) / cam.rect.height, distance));
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }

    public struct Event
    {
        public EventType type;
        public KeyCode keyCode;

        public static Event current;
    }

    public enum EventType { KeyDown }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Comma, Period, Slash, Minus, Equals, Semicolon, Quote, LeftBracket, RightBracket, Backslash, BackQuote,
        Mouse0, Mouse1, Mouse2
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour { }

    public enum CanvasUpdate { }
}
