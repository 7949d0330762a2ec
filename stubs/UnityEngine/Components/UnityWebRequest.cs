// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): real HTTP through one shared HttpClient, finished on the main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private static readonly HttpClient Client = new HttpClient();

        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        private UnityWebRequestAsyncOperation operation;

        public string url;

        public string method;

        public UploadHandler uploadHandler;

        public DownloadHandler downloadHandler;

        /// <summary>
        /// Seconds; 0 means no limit of the request's own.
        /// </summary>
        public int timeout;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public bool isDone { get; private set; }

        public Result result { get; private set; }

        public long responseCode { get; private set; }

        /// <summary>
        /// Null on success; otherwise what went wrong ("HTTP/1.1 500 Internal Server Error" for an
        /// error status, the transport's message when no answer came).
        /// </summary>
        public string error { get; private set; }

        public bool isNetworkError
        {
            get { return result == Result.ConnectionError; }
        }

        public bool isHttpError
        {
            get { return result == Result.ProtocolError; }
        }

        public void SetRequestHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// Starts the request on the thread pool. The answer is stored on the main thread at the
        /// frame after it arrives (EngineHost.Post), and only then does isDone turn true, so a
        /// coroutine can `yield return` the returned operation.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Calling this again returns the same operation and sends nothing new, unlike Unity,
            // which throws an InvalidOperationException when a request is sent a second time.
            if (operation != null)
            {
                return operation;
            }
            operation = new UnityWebRequestAsyncOperation(this);
            result = Result.InProgress;
            HttpRequestMessage message = BuildMessage();
            Task.Run(async () =>
            {
                long code = 0;
                byte[] body = null;
                string failure = null;
                bool transportFailed = false;
                try
                {
                    using (HttpResponseMessage response = timeout > 0
                        ? await SendWithTimeout(message)
                        : await Client.SendAsync(message))
                    {
                        code = (long)response.StatusCode;
                        body = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            failure = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    transportFailed = true;
                    // The error here is the .NET exception's own message (a timeout shows as a
                    // cancelled task), unlike Unity, which uses its own texts such as "Request
                    // timeout" or "Cannot connect to destination host".
                    failure = e.Message;
                }
                finally
                {
                    message.Dispose();
                }
                EngineHost.Post(() => Finish(code, body, failure, transportFailed));
            });
            return operation;
        }

        private async Task<HttpResponseMessage> SendWithTimeout(HttpRequestMessage message)
        {
            using (System.Threading.CancellationTokenSource cancel = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
            {
                return await Client.SendAsync(message, cancel.Token);
            }
        }

        private HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return message;
        }

        private void Finish(long code, byte[] body, string failure, bool transportFailed)
        {
            responseCode = code;
            error = failure;
            if (transportFailed)
            {
                result = Result.ConnectionError;
            }
            else if (failure != null)
            {
                result = Result.ProtocolError;
            }
            else
            {
                result = Result.Success;
            }
            if (downloadHandler != null && body != null)
            {
                downloadHandler.Receive(body);
            }
            isDone = true;
            operation.MarkDone();
        }

        /// <summary>
        /// This stub releases nothing and leaves its handlers alone, unlike Unity, whose Dispose
        /// frees the request's native resources and by default also disposes its upload and
        /// download handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// What SendWebRequest returns: a coroutine that yields it waits, one frame at a time, until
    /// the request is done.
    /// </summary>
    public class UnityWebRequestAsyncOperation : IEnumerator
    {
        public UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }

        public bool isDone { get; private set; }

        internal void MarkDone()
        {
            isDone = true;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !isDone;
        }

        public void Reset()
        {
        }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }

        /// <summary>
        /// The answer's body read as UTF-8; empty until the request is done.
        /// </summary>
        public string text
        {
            get { return data == null ? "" : Encoding.UTF8.GetString(data); }
        }

        internal void Receive(byte[] body)
        {
            data = body;
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
