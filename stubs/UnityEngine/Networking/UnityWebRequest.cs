// Stand-in for UnityEngine.Networking: file:// URLs are read from disk, http(s):// fetched with HttpClient in the background; the coroutine runner polls the returned operation.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        UnityWebRequestAsyncOperation operation;

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public long responseCode { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandler());
        public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri, new DownloadHandlerAssetBundle());

        public AsyncOperation Send() => SendWebRequest();

        /// <summary>
        /// Each call here makes a new operation and fetches again, whereas Unity throws if a
        /// request is sent a second time.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            _ = Fetch();
            return operation;
        }

        // a file completes within Send; an http transfer completes on a pool thread
        async Task Fetch()
        {
            try
            {
                var uri = new Uri(url);
                byte[] data;
                if (uri.IsFile) data = File.ReadAllBytes(uri.LocalPath);
                else
                {
                    using var response = await client.GetAsync(uri, cancel.Token);
                    responseCode = (long)response.StatusCode;
                    data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (isHttpError) error = $"{url}: {responseCode} {response.ReasonPhrase}";
                }
                if (downloadHandler != null) downloadHandler.data = data;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is OperationCanceledException ? url + ": aborted" : e.Message;
            }
            operation.progress = 1f;
            operation.isDone = true;
        }

        public void Abort() => cancel.Cancel();

        public void Dispose()
        {
            cancel.Cancel();
            downloadHandler?.Dispose();
        }
    }

    public static class UnityWebRequestTexture
    {
        /// <summary>
        /// nonReadable is ignored here; in Unity, true keeps the downloaded texture's pixel data
        /// from being readable by scripts.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }
}
