/*
 * Stand-in for GameFramework.WebRequest and UnityGameFramework.Runtime's WebRequestComponent and
 * DownloadComponent: requests run through HttpClient (file:// URIs read the file), and their start,
 * update, success and failure are reported as events delivered on the main thread's update.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using GameFramework;
using UnityEngine;

namespace GameFramework.WebRequest
{
    // The project imports this namespace; this enum is all it needs to exist.
    public enum WebRequestTaskStatus : byte
    {
        Todo = 0,
        Doing,
        Done,
        Error
    }
}

namespace UnityGameFramework.Runtime
{
    internal static class HttpTransfer
    {
        internal static readonly HttpClient Client = new HttpClient();
        internal static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        internal static async Task<byte[]> SendAsync(string uri, HttpContent content)
        {
            var requestUri = new Uri(uri);
            if (requestUri.IsFile)
            {
                return await File.ReadAllBytesAsync(requestUri.LocalPath);
            }

            using var response = content == null ? await Client.GetAsync(requestUri) : await Client.PostAsync(requestUri, content);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync();
        }
    }

    public sealed class WebRequestComponent : GameFrameworkComponent
    {
        private int _serial;

        /// <summary>
        /// The tag and priority are ignored here and in every other overload, so each request
        /// starts at once. UnityGameFramework queues requests in a task pool ordered by priority
        /// and tagged for lookup.
        /// </summary>
        public int AddWebRequest(string webRequestUri, string tag, int priority, object userData) =>
            InternalAddWebRequest(webRequestUri, null, userData);

        public int AddWebRequest(string webRequestUri, byte[] postData, string tag, int priority, object userData) =>
            InternalAddWebRequest(webRequestUri, new ByteArrayContent(postData ?? Array.Empty<byte>()), userData);

        public int AddWebRequest(string webRequestUri, WWWForm wwwForm, string tag, int priority, object userData)
        {
            var content = new ByteArrayContent(wwwForm.data);
            foreach (var header in wwwForm.headers)
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                }
            }

            return InternalAddWebRequest(webRequestUri, content, userData);
        }

        private int InternalAddWebRequest(string webRequestUri, HttpContent content, object userData)
        {
            int serialId = ++_serial;
            EventComponent.FireEvent(this, new WebRequestStartEventArgs { UserData = userData });
            _ = RunAsync(serialId, webRequestUri, content, userData);
            return serialId;
        }

        private async Task RunAsync(int serialId, string webRequestUri, HttpContent content, object userData)
        {
            try
            {
                var bytes = await HttpTransfer.SendAsync(webRequestUri, content).WaitAsync(HttpTransfer.Timeout);
                EventComponent.FireEvent(this, new WebRequestSuccessEventArgs { SerialId = serialId, WebRequestUri = webRequestUri, WebResponseBytes = bytes, UserData = userData });
            }
            catch (Exception exception)
            {
                EventComponent.FireEvent(this, new WebRequestFailureEventArgs { SerialId = serialId, WebRequestUri = webRequestUri, ErrorMessage = exception.Message, UserData = userData });
            }
            finally
            {
                content?.Dispose();
            }
        }
    }

    public sealed class DownloadComponent : GameFrameworkComponent
    {
        private int _serial;

        public int AddDownload(string downloadPath, string downloadUri, object userData) => AddDownload(downloadPath, downloadUri, null, 0, userData);

        public int AddDownload(string downloadPath, string downloadUri, string tag, int priority, object userData)
        {
            int serialId = ++_serial;
            EventComponent.FireEvent(this, new DownloadStartEventArgs { UserData = userData });
            _ = RunAsync(serialId, downloadPath, downloadUri, userData);
            return serialId;
        }

        private async Task RunAsync(int serialId, string downloadPath, string downloadUri, object userData)
        {
            try
            {
                var bytes = await HttpTransfer.SendAsync(downloadUri, null).WaitAsync(HttpTransfer.Timeout);
                var directory = Path.GetDirectoryName(downloadPath);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                await File.WriteAllBytesAsync(downloadPath, bytes);
                // This stub fires a single update event only after the whole file is written to
                // its final path. UnityGameFramework's downloader writes through a temporary file
                // and reports updates as data arrives.
                EventComponent.FireEvent(this, new DownloadUpdateEventArgs { UserData = userData });
                EventComponent.FireEvent(this, new DownloadSuccessEventArgs { SerialId = serialId, DownloadPath = downloadPath, DownloadUri = downloadUri, CurrentLength = bytes.Length, UserData = userData });
            }
            catch (Exception exception)
            {
                EventComponent.FireEvent(this, new DownloadFailureEventArgs { SerialId = serialId, DownloadPath = downloadPath, DownloadUri = downloadUri, ErrorMessage = exception.Message, UserData = userData });
            }
        }
    }
}
