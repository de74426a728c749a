// Stand-in for the Unity engine's camera, lights, renderers, materials, textures, sprites, audio and particles.
// Plain: nothing is drawn or heard; each holds its state, and one orthographic camera maps world to screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public float depth;
        public static Camera main => Engine.LiveComponents().OfType<Camera>().FirstOrDefault(c => c.enabledValue && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));
        /// <summary>
        /// This orthographic mapping is used even when orthographic is false, unlike Unity, where a
        /// perspective camera also scales points by their distance.
        /// </summary>
        float PixelsPerUnit => Screen.height / (2 * orthographicSize);
        /// <summary>Seen through the camera's own axes, so a camera turned around mirrors x.</summary>
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 d = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            return new Vector3(d.x * PixelsPerUnit + Screen.width / 2f, d.y * PixelsPerUnit + Screen.height / 2f, d.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var local = new Vector3((s.x - Screen.width / 2f) / PixelsPerUnit, (s.y - Screen.height / 2f) / PixelsPerUnit, s.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Light : Behaviour { public float intensity = 1; public Color color = Color.white; }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public Material() { }
        public Material(Material source)
        {
            name = source.name; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset;
            foreach (var kv in source.vectors) vectors[kv.Key] = kv.Value;
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string n, Color c) => vectors[n] = c;
        public Color GetColor(string n) => vectors.TryGetValue(n, out var v) ? (Color)v : Color.white;
        public void SetVector(string n, Vector4 v) => vectors[n] = v;
        public Vector4 GetVector(string n) => vectors.TryGetValue(n, out var v) ? v : (Vector4)Color.white;
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = { new Material { name = "Default" } };
        bool instanced;
        public bool enabled = true;
        public Material sharedMaterial { get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null; set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; } }
        void Instance()
        {
            if (instanced) return;
            instanced = true;
            sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
        }
        public Material material { get { Instance(); return sharedMaterial; } set { instanced = true; sharedMaterial = value; } }
        public Material[] materials { get { Instance(); return (Material[])sharedMaterials.Clone(); } set { instanced = true; sharedMaterials = (Material[])value.Clone(); } }
    }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float time = 1; }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }
    /// <summary>Holds its size; LoadImage reads a PNG's size, EncodeToPNG writes a blank PNG of that size.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public bool LoadImage(byte[] data)
        {
            // Only the signature letters and the IHDR width and height are read, and no pixels are
            // decoded; JPG data gives false here, while Unity's LoadImage also loads JPG.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
        public byte[] EncodeToPNG() => Png.Blank(width, height);
        public void Apply() { }
    }
    public static class Png
    {
        /// <summary>A valid, fully white PNG of the given size.</summary>
        public static byte[] Blank(int w, int h)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < h; y++) { raw.WriteByte(0); for (int x = 0; x < w * 3; x++) raw.WriteByte(255); }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var o = new MemoryStream();
            o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(o, "IHDR", BE(w).Concat(BE(h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(o, "IDAT", z.ToArray());
            Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }
        static byte[] BE(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        static void Chunk(Stream o, string type, byte[] data)
        {
            var t = System.Text.Encoding.ASCII.GetBytes(type);
            o.Write(BE(data.Length)); o.Write(t); o.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in t.Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            o.Write(BE((int)~crc));
        }
    }

    public class Sprite : Object
    {
        public Rect rect = new Rect(0, 0, 100, 100);
        public Texture2D texture;
    }

    public class AudioClip : Object { public float length = 1; }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        float startedAt = float.NaN;
        public bool isPlaying => !float.IsNaN(startedAt) && clip != null && (loop || Time.time - startedAt < clip.length);
        public void Play() { startedAt = Time.time; }
        public void Stop() { startedAt = float.NaN; }
        /// <summary>
        /// Both PlayOneShot overloads and PlayClipAtPoint do nothing in this stub, while Unity
        /// plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 at) { }
    }
    public class AudioListener : Behaviour { public static float volume = 1; }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float startSize = 1;
        public bool enableEmission = true;
        public bool loop = true;
        public float duration = 1;
        public int particleCount { get; private set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        /// <summary>
        /// withChildren is ignored, so child systems start even when it is false, unlike Unity,
        /// which then plays only this system.
        /// </summary>
        public void Play(bool withChildren) { foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = true; }
        public void Stop() => isPlaying = false;
        /// <summary>
        /// The count here only grows, while in Unity emitted particles die after their lifetime and
        /// particleCount falls.
        /// </summary>
        public void Emit(int count) => particleCount += count;
    }
    /// <summary>The legacy particle emitter: holds its settings.</summary>
    public class ParticleEmitter : Component { public bool emit; public float minEnergy, maxEnergy; }
}
