// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient. A proxy named by the
// http_proxy setting is used when set, so the game's server URLs can be answered by stubs/Server.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        readonly Task request;
        byte[] body;
        string failure;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            request = Fetch(form);
        }

        public string url { get; }
        public bool isDone => request.IsCompleted;
        public string error => isDone ? failure : null;
        public byte[] bytes => isDone && body != null ? body : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(bytes);

        async Task Fetch(WWWForm form)
        {
            try
            {
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                using HttpClientHandler handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy) };
                if (handler.UseProxy) handler.Proxy = new WebProxy(proxy);
                using HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
                using HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content());
                body = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName)> fields = new List<(string, byte[], string)>();

        public void AddField(string fieldName, string value) => fields.Add((fieldName, System.Text.Encoding.UTF8.GetBytes(value), null));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => fields.Add((fieldName, contents, fileName));

        internal HttpContent Content()
        {
            // The body is always multipart/form-data, even with text fields only, where Unity's
            // WWWForm sends application/x-www-form-urlencoded until binary data is added.
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (var field in fields)
            {
                if (field.fileName == null) content.Add(new ByteArrayContent(field.data), field.name);
                else content.Add(new ByteArrayContent(field.data), field.name, field.fileName);
            }
            return content;
        }
    }
}
