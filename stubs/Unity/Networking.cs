// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest over one shared HttpClient. The request runs on the
// thread pool; its result is taken over on the frame loop, where isDone turns true.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Fixed true in this stub; in Unity, isDone reports whether the operation has finished.
        /// </summary>
        public virtual bool isDone { get { return true; } }
    }

    public enum AudioType { MPEG }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { return webRequest.isDone; } }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? string.Empty : Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    // The clip of a loaded sound file, named by the file (nothing is heard).
    public class DownloadHandlerAudioClip : DownloadHandler
    {
        public static AudioClip GetContent(UnityWebRequest www)
        {
            // The downloaded bytes are ignored and the clip is always one second long (44100
            // samples at 44100 Hz), named by the file in the URL; Unity decodes the downloaded
            // audio instead.
            return AudioClip.Create(System.IO.Path.GetFileName(www.url), 44100, 1, 44100, false);
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            // audioType is ignored here; Unity uses it to decode the audio.
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip() };
        }
    }

    // A failed connection (or Engine.networkReachable false): error set, responseCode 0.
    // An HTTP error status: error "HTTP/1.1 <code> <reason>", the body still in downloadHandler.
    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();

        public string url;
        public string method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Engine.Started();
            Task.Run(Send);
            return operation;
        }

        async Task Send()
        {
            long code = 0;
            byte[] body = null;
            string failure = null;
            try
            {
                // A local file (file://) is read from disk, network or not.
                if (url.StartsWith("file://"))
                {
                    body = System.IO.File.ReadAllBytes(new Uri(url).LocalPath);
                    code = 200;
                }
                else
                {
                    if (!Engine.networkReachable) throw new HttpRequestException("network off");
                    var request = new HttpRequestMessage(new HttpMethod(method), url);
                    if (uploadHandler != null) request.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                    foreach (var h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            if (request.Content != null) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (var response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        code = (long)response.StatusCode;
                        body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (code >= 400) failure = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception)
            {
                code = 0;
                body = null;
                failure = "Cannot connect to destination host";
            }
            Engine.Post(() =>
            {
                responseCode = code;
                error = failure;
                if (downloadHandler != null) downloadHandler.data = body;
                isDone = true;
            });
            Engine.Done();
        }
    }
}
