// Stand-in for the Unity engine's web requests (not Unity's code), over HttpClient; file:// URLs
// read the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using NAudio.Wave;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();
        readonly string method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        HttpContent body;
        Task sending;

        public UnityWebRequest(string url) : this(url, "GET")
        {
        }

        UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; }

        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        /// <summary>Set on a transport failure or a non-2xx status.</summary>
        public string error { get; private set; }

        public bool isHttpError { get; private set; }

        public bool isNetworkError { get; private set; }

        public bool isDone => sending != null && sending.IsCompleted;

        /// <summary>
        /// Jumps from 0 to 1 on completion, where Unity reports the fraction downloaded so far.
        /// </summary>
        public float downloadProgress => isDone ? 1 : 0;

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url);
        }

        public static UnityWebRequest Post(string url, WWWForm form)
        {
            return new UnityWebRequest(url, "POST") { body = new FormUrlEncodedContent(form.fields) };
        }

        /// <summary>Builds a request; the scripts never send it.</summary>
        public static UnityWebRequest Delete(string url)
        {
            return new UnityWebRequest(url, "DELETE");
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            sending = Send();
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>
        /// Leaves the request running, where Unity aborts it.
        /// </summary>
        public void Abort()
        {
        }

        async Task Send()
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    downloadHandler.data = await File.ReadAllBytesAsync(new Uri(url).LocalPath);
                    return;
                }
                HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url) { Content = body };
                foreach (KeyValuePair<string, string> header in headers)
                {
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using (HttpResponseMessage response = await client.SendAsync(message))
                {
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            this.request = request;
        }

        public override bool isDone => request.isDone;
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        /// <summary>A copy, as in Unity: writing to it changes nothing.</summary>
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };

        public void AddField(string fieldName, string value)
        {
            fields[fieldName] = value;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D decoded;

        public DownloadHandlerTexture(bool readable)
        {
        }

        public Texture2D texture => decoded ?? (decoded = Texture2D.Decode(data));
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>A WAV read into a clip that knows its length.</summary>
        public static AudioClip GetContent(UnityWebRequest request)
        {
            using (WaveFileReader reader = new WaveFileReader(new MemoryStream(request.downloadHandler.data)))
            {
                return new AudioClip { length = (float)reader.TotalTime.TotalSeconds };
            }
        }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        public DownloadHandlerAssetBundle(string url, uint crc)
        {
        }

        /// <summary>
        /// Always null, where Unity gives the downloaded bundle.
        /// </summary>
        public AssetBundle assetBundle => null;
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            // The audio type is ignored; the clip is always read as WAV when its content is taken.
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAudioClip() };
        }
    }
}
