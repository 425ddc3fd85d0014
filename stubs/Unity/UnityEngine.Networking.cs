// Stand-in for Unity's web requests (UnityEngine.Networking): real HTTP through HttpClient. Requests to
// the processing API's host, https://api.example, go to the address that PROFILER_API_URL gives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            sectionName = name;
            sectionData = data;
            this.fileName = fileName;
            this.contentType = contentType;
        }

        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType { get; }
    }

    /// <summary>
    /// Empty in this stub, unlike Unity's, which reports progress and completion. Yielding it from
    /// a coroutine waits for nothing, since the request is already done by then.
    /// </summary>
    public class UnityWebRequestAsyncOperation { }

    public class DownloadHandler
    {
        public byte[] data;
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's enum also has DataProcessingError; this stub only ever sets Success,
        /// ProtocolError or ConnectionError.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        private const string ApiHost = "https://api.example";
        private static readonly HttpClient client = new HttpClient();
        private readonly HttpRequestMessage request;
        private HttpResponseMessage response;

        public Result result = Result.InProgress;
        public string error;
        public ulong downloadedBytes;
        public DownloadHandler downloadHandler = new DownloadHandler();

        private UnityWebRequest(HttpMethod method, string url, HttpContent content)
        {
            if (url.StartsWith(ApiHost))
            {
                url = (Environment.GetEnvironmentVariable("PROFILER_API_URL") ?? "http://127.0.0.1:5080").TrimEnd('/') + url.Substring(ApiHost.Length);
            }
            request = new HttpRequestMessage(method, url) { Content = content };
        }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(HttpMethod.Get, url, null);

        public static UnityWebRequest Post(string url, List<IMultipartFormSection> multipartFormSections)
        {
            var form = new MultipartFormDataContent();
            foreach (IMultipartFormSection section in multipartFormSections)
            {
                var part = new ByteArrayContent(section.sectionData);
                part.Headers.ContentType = new MediaTypeHeaderValue(section.contentType);
                form.Add(part, section.sectionName, section.fileName);
            }
            return new UnityWebRequest(HttpMethod.Post, url, form);
        }

        /// <summary>Sends the request and reads the whole answer before it returns.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                response = client.Send(request);
                var body = new MemoryStream();
                response.Content.ReadAsStream().CopyTo(body);
                downloadHandler.data = body.ToArray();
                downloadedBytes = (ulong)downloadHandler.data.Length;
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode) error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (HttpRequestException e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            return new UnityWebRequestAsyncOperation();
        }

        public string GetResponseHeader(string name)
        {
            if (response == null) return null;
            if (response.Headers.TryGetValues(name, out IEnumerable<string> values) || response.Content.Headers.TryGetValues(name, out values))
            {
                return values.First();
            }
            return null;
        }

        public void Dispose()
        {
            request.Dispose();
            response?.Dispose();
        }
    }
}
