// Stand-in for the Unity engine (not Unity's code): textures kept as pixels, sprites, and the
// resources under src/Resources as copied beside the build (PNG images and the stand-in's own
// prefab format: JSON with name, active, position, scale, component type names, fields set to a
// resource by path, children).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }

        public FilterMode filterMode { get; set; }
    }

    public enum FilterMode
    {
        Point,
        Trilinear
    }

    /// <summary>Pixels from the bottom row up, as in Unity.</summary>
    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Out-of-range coordinates wrap, like Unity's default repeat mode.</summary>
        public Color GetPixel(int x, int y)
        {
            return pixels[(y % height + height) % height * width + (x % width + width) % width];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        /// <summary>
        /// This stub does nothing here; in Unity, Apply uploads the pixels changed by SetPixel to
        /// the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>Copies from RenderTexture.active, where nothing was drawn: opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int columns = Math.Min((int)source.width, width - destX);
            for (int y = destY; y < Math.Min(destY + (int)source.height, height); y++)
            {
                Array.Fill(pixels, new Color(0, 0, 0, 1), y * width + destX, columns);
            }
        }

        public byte[] EncodeToJPG()
        {
            byte[] rgb = new byte[width * height * 3];
            for (int i = 0; i < width * height; i++)
            {
                Color c = pixels[(height - 1 - i / width) * width + i % width];
                rgb[i * 3] = (byte)(Math.Clamp(c.r, 0, 1) * 255);
                rgb[i * 3 + 1] = (byte)(Math.Clamp(c.g, 0, 1) * 255);
                rgb[i * 3 + 2] = (byte)(Math.Clamp(c.b, 0, 1) * 255);
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(rgb, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 75);
                return stream.ToArray();
            }
        }

        /// <summary>From RGBA bytes, top row first.</summary>
        internal static Texture2D FromRgba(byte[] rgba, int width, int height)
        {
            Texture2D texture = new Texture2D(width, height);
            for (int i = 0; i < width * height; i++)
            {
                texture.pixels[(height - 1 - i / width) * width + i % width] =
                    new Color(rgba[i * 4] / 255f, rgba[i * 4 + 1] / 255f, rgba[i * 4 + 2] / 255f, rgba[i * 4 + 3] / 255f);
            }
            return texture;
        }

        internal static Texture2D Decode(byte[] data)
        {
            ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            return FromRgba(image.Data, image.Width, image.Height);
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored here; in Unity it sets the bits of the depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public RenderTextureFormat format { get; set; }

        public static RenderTexture active { get; set; }
    }

    public enum RenderTextureFormat
    {
        Default
    }

    public class Sprite : Object
    {
        internal Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (rect.x < 0 || rect.y < 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
            {
                throw new ArgumentException("Could not create sprite: the rect is outside the texture.");
            }
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    public class AssetBundle : Object
    {
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (!loaded.TryGetValue(key, out Object asset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                if (type == typeof(GameObject) && File.Exists(file + ".json"))
                {
                    asset = ReadPrefab(JsonNode.Parse(File.ReadAllText(file + ".json")));
                }
                else if (type == typeof(TextAsset) && File.Exists(file + ".bytes"))
                {
                    asset = new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file + ".bytes") };
                }
                else if (type != typeof(GameObject) && File.Exists(file + ".png"))
                {
                    Texture2D texture = Texture2D.Decode(File.ReadAllBytes(file + ".png"));
                    texture.name = Path.GetFileName(path);
                    asset = type == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero) : (Object)texture;
                }
                loaded[key] = asset;
            }
            return asset;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // This stub loads at once, before the request is returned; in Unity, LoadAsync loads
            // in the background, and asset is ready only once the request is done.
            return new ResourceRequest { asset = Load<T>(path) };
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // This stub frees nothing, and the loaded cache keeps every asset; in Unity this call
            // unloads assets that nothing references any more.
            return new AsyncOperation();
        }

        static GameObject ReadPrefab(JsonNode node)
        {
            GameObject obj = new GameObject((string)node["name"], true) { activeSelf = (bool?)node["active"] ?? true };
            obj.transform.localPosition = ReadVector(node["position"], Vector3.zero);
            obj.transform.localScale = ReadVector(node["scale"], Vector3.one);
            foreach (JsonNode type in node["components"]?.AsArray() ?? new JsonArray())
            {
                obj.AddComponent(AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType((string)type) ?? a.GetType("UnityEngine." + type)).First(t => t != null));
            }
            foreach (KeyValuePair<string, JsonNode> field in node["fields"]?.AsObject() ?? new JsonObject())
            {
                Component component = obj.components.First(c => c.GetType().GetField(field.Key) != null);
                FieldInfo member = component.GetType().GetField(field.Key);
                member.SetValue(component, Load((string)field.Value, member.FieldType));
            }
            foreach (JsonNode child in node["children"]?.AsArray() ?? new JsonArray())
            {
                ReadPrefab(child).transform.Attach(obj.transform);
            }
            return obj;
        }

        static Vector3 ReadVector(JsonNode node, Vector3 otherwise)
        {
            return node == null ? otherwise : new Vector3((float)node[0], (float)node[1], (float)node[2]);
        }
    }
}
