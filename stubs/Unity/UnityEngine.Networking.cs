// Stand-in for Unity's web requests (UnityEngine.Networking).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection { }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType) { }
    }

    public class UnityWebRequestAsyncOperation : YieldInstruction { }

    public class DownloadHandler
    {
        public string text;
        public byte[] data;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public Result result;
        public string error;
        public ulong downloadedBytes;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Get(string url) => new UnityWebRequest();
        public static UnityWebRequest Post(string url, List<IMultipartFormSection> multipartFormSections) => new UnityWebRequest();
        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation();
        public string GetResponseHeader(string name) => null;
        public void Dispose() { }
    }
}
