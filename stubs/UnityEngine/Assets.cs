// Stand-in for Unity's assets and media components: Resources (the src/Resources folder), TextAsset, Texture2D
// (real image sizes through StbImageSharp), WWW (real file:// and http(s):// fetches), audio, camera, collider, renderer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
    public static class Resources
    {
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var candidate in new[] { path, path + ".bytes", path + ".txt", path.ToLower() + ".bytes", path.ToLower() + ".txt" })
            {
                string file = Path.Combine(Folder, candidate);
                if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
            }
            return null;
        }

        public static void UnloadUnusedAssets() { }
    }

    public class TextAsset : Object
    {
        public byte[] bytes;
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public enum TextureFormat { RGB24 }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGB24, bool mipmap = false)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the real size of a JPEG or PNG; false when the bytes are no image.</summary>
        public bool LoadImage(byte[] data)
        {
            var info = data == null ? null : ImageInfo.FromStream(new MemoryStream(data));
            if (info == null) return false;
            width = info.Value.Width;
            height = info.Value.Height;
            return true;
        }
    }

    /// <summary>Fetches the URL in the background; file:// reads this machine's files.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        static readonly List<Task> running = new List<Task>();
        readonly Task<byte[]> task;
        public readonly string url;

        public WWW(string url)
        {
            this.url = url;
            task = url.StartsWith("file://") ? Task.Run(() => File.ReadAllBytes(new Uri(url).LocalPath)) : Fetch();
            lock (running) running.Add(task);
        }

        /// <summary>A frame lasts until the fetches under way end, or a tenth of a second, as frames take real time.</summary>
        internal static void Settle()
        {
            Task[] open;
            lock (running)
            {
                running.RemoveAll(t => t.IsCompleted);
                open = running.ToArray();
            }
            try { Task.WaitAll(open, 100); }
            catch (AggregateException) { }
        }

        long received, length = -1;

        /// <summary>Reads the response as it comes, counting the bytes for progress.</summary>
        async Task<byte[]> Fetch()
        {
            using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            length = response.Content.Headers.ContentLength ?? -1;
            var stream = await response.Content.ReadAsStreamAsync();
            var data = new MemoryStream();
            var buffer = new byte[8192];
            for (int n; (n = await stream.ReadAsync(buffer)) > 0; received += n) data.Write(buffer, 0, n);
            return data.ToArray();
        }

        public bool isDone { get { return task.IsCompleted; } }
        /// <summary>The share of the bytes received, as far as the response told its length.</summary>
        public float progress { get { return isDone ? 1f : length > 0 ? (float)received / length : 0f; } }
        public string error { get { return task.IsFaulted ? task.Exception.GetBaseException().Message : null; } }
        public byte[] bytes { get { return isDone && !task.IsFaulted ? task.Result : new byte[0]; } }

        /// <summary>As in Unity, bytes that are no image give a small 8x8 texture.</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(8, 8);
                t.LoadImage(bytes);
                t.name = Path.GetFileNameWithoutExtension(url);
                return t;
            }
        }

        public Texture2D textureNonReadable { get { return texture; } }

        public void Dispose() { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake = true, isPlaying;
        public float volume = 1f, spatialBlend;

        public void Play()
        {
            isPlaying = clip != null;
            Debug.Log("Sound: " + (clip != null ? clip.name : "none") + " at " + volume);
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            Debug.Log("Sound: " + (oneShot != null ? oneShot.name : "none") + " once at " + volumeScale);
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class Camera : Behaviour
    {
        public int pixelHeight = 768;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer { }
}
