// Stand-in for UnityEngine.Networking.UnityWebRequest: file:// URLs and plain local paths are read
// from disk, http(s) GETs go through HttpClient. SendWebRequest does the transfer on a worker thread
// and finishes the request (handler decoding, result, the operation's completed event) on
// the thread that sent it through its SynchronizationContext: the player loop's main thread.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public string url { get; }

        public DownloadHandler downloadHandler { get; }

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            var context = SynchronizationContext.Current;
            Task.Run(Transfer).ContinueWith(t =>
            {
                if (context != null)
                {
                    context.Post(_ => Finish(t.Result, operation), null);
                }
                else
                {
                    Finish(t.Result, operation);
                }
            });
            return operation;
        }

        /// <summary>
        /// Does nothing here. Unity's Dispose releases the request's native resources and, by
        /// default, its download handler.
        /// </summary>
        public void Dispose()
        {
        }

        private async Task<(Result result, string error, byte[] body)> Transfer()
        {
            try
            {
                string localPath = LocalPath(url);
                if (localPath != null)
                {
                    return File.Exists(localPath)
                        ? (Result.Success, null, await File.ReadAllBytesAsync(localPath))
                        : (Result.ConnectionError, "Cannot connect to destination host", null);
                }
                using var response = await Client.GetAsync(url);
                var body = await response.Content.ReadAsByteArrayAsync();
                int code = (int)response.StatusCode;
                return code >= 400
                    ? (Result.ProtocolError, "HTTP/1.1 " + code + " " + response.ReasonPhrase, body)
                    : (Result.Success, null, body);
            }
            catch (Exception e)
            {
                return (Result.ConnectionError, e is HttpRequestException ? "Cannot connect to destination host" : e.Message, null);
            }
        }

        private void Finish((Result result, string error, byte[] body) outcome, UnityWebRequestAsyncOperation operation)
        {
            error = outcome.error;
            result = outcome.result;
            if (outcome.body != null && !downloadHandler.Receive(outcome.body, url) && result == Result.Success)
            {
                result = Result.DataProcessingError;
                error = downloadHandler.error;
            }
            operation.Complete();
        }

        /// <summary>The file a file:// URL or a rooted local path names; null for any other URL.</summary>
        private static string LocalPath(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                return new Uri(url).LocalPath;
            }
            return Path.IsPathRooted(url) ? url : null;
        }
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// audioType is ignored here. Unity uses it to choose how the downloaded clip is decoded.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, new DownloadHandlerAudioClip());
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) =>
            new UnityWebRequest(uri, new DownloadHandlerTexture());
    }
}
