// Stand-in for UnityEngine.Networking.UnityWebRequest: file:// URLs and plain local paths are read
// from disk, http(s) goes through HttpClient. SendWebRequest does the transfer on a worker thread
// and finishes the request (handler decoding, isDone, result, the operation's completed event) on
// the thread that sent it through its SynchronizationContext: the player loop's main thread.
using System;
using System.Collections.Generic;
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

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";

        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }

        public string method { get; set; } = kHttpVerbGET;

        /// <summary>Seconds; 0 waits forever.</summary>
        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get; private set; }

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public long responseCode { get; private set; }

        public bool isNetworkError => result == Result.ConnectionError;

        public bool isHttpError => result == Result.ProtocolError;

        public void SetRequestHeader(string name, string value) => _requestHeaders[name] = value;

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

        public void Dispose()
        {
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }

        private async Task<(Result result, string error, long code, byte[] body)> Transfer()
        {
            using var cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            try
            {
                string localPath = LocalPath(url);
                if (localPath != null)
                {
                    return File.Exists(localPath)
                        ? (Result.Success, null, 0, await File.ReadAllBytesAsync(localPath, cancel.Token))
                        : (Result.ConnectionError, "Cannot connect to destination host", 0, null);
                }
                using var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler?.data != null)
                {
                    request.Content = new ByteArrayContent(uploadHandler.data);
                    if (uploadHandler.contentType != null)
                    {
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                    }
                }
                foreach (var pair in _requestHeaders)
                {
                    if (!request.Headers.TryAddWithoutValidation(pair.Key, pair.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(pair.Key);
                        request.Content.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                    }
                }
                using var response = await Client.SendAsync(request, cancel.Token);
                var body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                int code = (int)response.StatusCode;
                return code >= 400
                    ? (Result.ProtocolError, "HTTP/1.1 " + code + " " + response.ReasonPhrase, code, body)
                    : (Result.Success, null, code, body);
            }
            catch (OperationCanceledException)
            {
                return (Result.ConnectionError, "Request timeout", 0, null);
            }
            catch (Exception e)
            {
                return (Result.ConnectionError, e is HttpRequestException ? "Cannot connect to destination host" : e.Message, 0, null);
            }
        }

        private void Finish((Result result, string error, long code, byte[] body) outcome, UnityWebRequestAsyncOperation operation)
        {
            responseCode = outcome.code;
            error = outcome.error;
            result = outcome.result;
            if (outcome.body != null && downloadHandler != null && !downloadHandler.Receive(outcome.body, url) &&
                result == Result.Success)
            {
                result = Result.DataProcessingError;
                error = downloadHandler.error;
            }
            isDone = true;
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

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] });

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
    }
}
