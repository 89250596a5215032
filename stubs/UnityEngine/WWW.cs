// Plain stand-in for the Unity engine: WWW makes real requests over HTTP (HttpClient) and reads
// file:/// paths; a coroutine that yields it waits until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        /// <summary>The url-encoded form.</summary>
        public byte[] data
        {
            get
            {
                List<string> parts = new List<string>();
                foreach (KeyValuePair<string, string> f in fields) parts.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""));
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        volatile bool finished;
        byte[] result;
        string failure;

        public WWW(string url) : this(url, (byte[])null) { }

        public WWW(string url, WWWForm form) : this(url, form.data) { }

        WWW(string url, byte[] postData)
        {
            this.url = url;
            if (url.StartsWith("file://"))
            {
                string path = url.Substring("file://".Length);
                if (File.Exists(path)) result = File.ReadAllBytes(path);
                else failure = "Couldn't open file " + path;
                finished = true;
                return;
            }
            Send(postData);
        }

        async void Send(byte[] postData)
        {
            try
            {
                HttpResponseMessage response;
                if (postData == null) response = await client.GetAsync(url);
                else
                {
                    ByteArrayContent content = new ByteArrayContent(postData);
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    response = await client.PostAsync(url, content);
                }
                result = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            finished = true;
        }

        public string url { get; }
        public bool isDone { get { return finished; } }
        public override bool keepWaiting { get { return !finished; } }
        public string error { get { return finished ? failure : null; } }
        public byte[] bytes { get { return finished ? result : null; } }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                if (bytes != null) t.LoadImage(bytes);
                return t;
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, where disposing a WWW stops its request
        /// and frees its data.
        /// </summary>
        public void Dispose() { }
    }
}
