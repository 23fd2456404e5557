// Stand-in for the Unity engine (not Unity's code): time, input fed by the host, camera, physics,
// components, audio, settings storage, JSON, logging and the Android activity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>A fixed step of 1/60 s a frame.</summary>
    public static class Time
    {
        public static float time => PlayerLoop.frame / 60f;

        public static float deltaTime => 1f / 60;

        /// <summary>Whether that moment has come; the tolerance absorbs the float drift of adding delays to the fixed step.</summary>
        internal static bool Reached(float moment)
        {
            return time + 0.0001f >= moment;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size unless the host sets one, where Unity reports the real display.
        /// </summary>
        public static int width { get; internal set; } = 1080;

        public static int height { get; internal set; } = 1920;
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelratecAR");
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>Kept in a file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Read()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        }

        static void Write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static string GetString(string key)
        {
            return Read().TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> values = Read();
            values[key] = value;
            // Every set rewrites the file at once, where Unity keeps changes in memory until
            // PlayerPrefs.Save or quit.
            Write(values);
        }

        public static void DeleteAll()
        {
            Write(new Dictionary<string, string>());
        }
    }

    /// <summary>Public fields only; a missing class or array field comes back empty, never null.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string ToJson(object obj)
        {
            return obj == null ? "" : Write(obj, obj.GetType()).ToJsonString(options);
        }

        public static T FromJson<T>(string json)
        {
            JsonNode node = JsonNode.Parse(json);
            if (!(node is JsonObject))
            {
                throw new ArgumentException("JSON parse error: not an object.");
            }
            return (T)Read(node, typeof(T));
        }

        static FieldInfo[] Fields(Type type)
        {
            // Private fields marked SerializeField are left out here, though Unity's JsonUtility
            // writes and reads them.
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance);
        }

        static JsonNode Write(object value, Type type)
        {
            if (type == typeof(string))
            {
                return JsonValue.Create((string)value ?? "");
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                return JsonSerializer.SerializeToNode(value, type);
            }
            if (type.IsArray)
            {
                JsonArray array = new JsonArray();
                foreach (object item in (Array)value ?? Array.Empty<object>())
                {
                    array.Add(Write(item, type.GetElementType()));
                }
                return array;
            }
            value = value ?? Activator.CreateInstance(type);
            JsonObject obj = new JsonObject();
            foreach (FieldInfo field in Fields(type))
            {
                obj[field.Name] = Write(field.GetValue(value), field.FieldType);
            }
            return obj;
        }

        static object Read(JsonNode node, Type type)
        {
            if (type == typeof(string))
            {
                return node?.ToString();
            }
            if (type == typeof(bool))
            {
                return node != null && node.GetValueKind() == JsonValueKind.True;
            }
            if (type.IsPrimitive)
            {
                return node == null ? Activator.CreateInstance(type) : Convert.ChangeType(double.Parse(node.ToString(), CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                JsonArray items = node as JsonArray ?? new JsonArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Read(items[i], type.GetElementType()), i);
                }
                return array;
            }
            object value = Activator.CreateInstance(type);
            foreach (FieldInfo field in Fields(type))
            {
                JsonNode item = (node as JsonObject)?[field.Name];
                if (item != null || field.FieldType.IsArray || (field.FieldType.IsClass && field.FieldType != typeof(string)))
                {
                    field.SetValue(value, Read(item, field.FieldType));
                }
            }
            return value;
        }
    }

    /// <summary>Fed by the host: a click, touches, the orientation and the location.</summary>
    public static class Input
    {
        static bool clickPending, clicked;
        internal static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; internal set; }

        public static DeviceOrientation deviceOrientation { get; internal set; } = DeviceOrientation.Portrait;

        public static LocationService location { get; } = new LocationService();

        public static int touchCount => touches.Count;

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 ever reports a press; Unity also reports the right and middle buttons.
            return button == 0 && clicked;
        }

        /// <summary>A click at this screen point (y from the bottom) in the next frame.</summary>
        internal static void Click(Vector3 position)
        {
            mousePosition = position;
            clickPending = true;
        }

        internal static void BeginFrame()
        {
            clicked = clickPending;
            clickPending = false;
        }

        internal static void EndFrame()
        {
            clicked = false;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        LandscapeLeft,
        LandscapeRight
    }

    /// <summary>Enabled once the host has given a fix.</summary>
    public class LocationService
    {
        internal LocationInfo? fix;

        public bool isEnabledByUser => fix.HasValue;

        public LocationServiceStatus status { get; private set; }

        public LocationInfo lastData => fix ?? default;

        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
        {
            // Goes straight to Running or Failed, where Unity passes through Initializing first.
            status = fix.HasValue ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
        }

        public void Stop()
        {
            status = LocationServiceStatus.Stopped;
        }
    }

    public enum LocationServiceStatus
    {
        Stopped,
        Initializing,
        Running,
        Failed
    }

    public struct LocationInfo
    {
        public float latitude { get; internal set; }

        public float longitude { get; internal set; }
    }

    public static class GUI
    {
        internal static readonly List<string> drawn = new List<string>();

        /// <summary>Drawn this frame; true when the host clicked inside it (GUI y counts from the top).</summary>
        public static bool Button(Rect position, string text)
        {
            drawn.Add(text);
            return Input.GetMouseButtonDown(0) && position.Contains(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        }
    }

    /// <summary>A perspective camera, 60° field of view; nothing is rendered.</summary>
    public class Camera : Behaviour
    {
        static readonly float tanHalf = (float)Math.Tan(Math.PI / 6);

        /// <summary>
        /// Picks the first enabled camera with no regard to tags; Unity looks for the camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        public RenderTexture targetTexture { get; set; }

        static float Aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// Renders nothing into targetTexture, unlike Unity.
        /// </summary>
        public void Render()
        {
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.rotation.Inverse * (position - transform.position);
            return new Vector3(0.5f + local.x / (local.z * tanHalf * Aspect) / 2, 0.5f + local.y / (local.z * tanHalf) / 2, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 direction = new Vector3((position.x / Screen.width * 2 - 1) * tanHalf * Aspect, (position.y / Screen.height * 2 - 1) * tanHalf, 1);
            return new Ray { origin = transform.position, direction = (transform.rotation * direction).normalized };
        }
    }

    public static class Physics
    {
        /// <summary>The nearest enabled box, centred on its object and sized by its scale, that the ray crosses.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MaxValue;
            // Only enabled BoxColliders are tested, each as an unrotated box of the object's scale
            // at its position, ignoring the collider's own size and centre and any length limit;
            // Unity tests every collider type.
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>().Where(b => b.enabled))
            {
                float near = 0, far = float.MaxValue;
                for (int axis = 0; axis < 3; axis++)
                {
                    float origin = Axis(ray.origin, axis), direction = Axis(ray.direction, axis);
                    float low = Axis(box.transform.position, axis) - Axis(box.transform.localScale, axis) / 2;
                    float high = low + Axis(box.transform.localScale, axis);
                    float t1 = (low - origin) / direction, t2 = (high - origin) / direction;
                    near = Math.Max(near, float.IsNaN(t1) ? 0 : Math.Min(t1, t2));
                    far = Math.Min(far, float.IsNaN(t1) ? far : Math.Max(t1, t2));
                }
                if (near <= far && near < best)
                {
                    best = near;
                    // The hit carries only the collider, with none of the point, normal or
                    // distance that Unity fills in.
                    hit = new RaycastHit { collider = box };
                }
            }
            return best < float.MaxValue;
        }

        static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
    }

    public class Material
    {
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        Material shared;

        public Material material => shared ?? (shared = new Material());

        internal override Component Clone()
        {
            Renderer clone = (Renderer)base.Clone();
            clone.shared = new Material { mainTexture = shared?.mainTexture };
            return clone;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            // Only recorded; no animation state changes as in Unity.
            bools[name] = value;
        }
    }

    public class AudioClip : Object
    {
        internal float length;
    }

    public enum AudioType
    {
        WAV
    }

    /// <summary>Playing lasts the clip's length in Time.</summary>
    public class AudioSource : Behaviour
    {
        float started = -1;

        public AudioClip clip { get; set; }

        public bool isPlaying => started >= 0 && clip != null && Time.time < started + clip.length;

        public void Play()
        {
            // No sound is produced; only the timing behind isPlaying is kept.
            started = Time.time;
        }

        public void Stop()
        {
            started = -1;
        }
    }

    /// <summary>Stand-in for the Android activity: each call is printed and kept.</summary>
    public class AndroidJavaObject
    {
        internal static readonly List<string> calls = new List<string>();

        public void Call(string methodName, params object[] args)
        {
            string call = string.Join(" ", new[] { methodName }.Concat(args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))));
            calls.Add(call);
            Console.WriteLine("activity: " + call);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            // The field name is ignored and a fresh recording object comes back, where Unity reads
            // the named static Java field.
            return (FieldType)(object)new AndroidJavaObject();
        }
    }
}
