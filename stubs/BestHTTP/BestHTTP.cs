// Stand-in for BestHTTP: requests are handed on to System.Net.Http and their callbacks run in the
// frame loop; the cache keeps bodies in a folder under persistentDataPath. With no network a request
// fails as it would on a phone: the callback gets no response.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// Only GET and POST exist here; BestHTTP's HTTPMethods also has Head, Put, Delete, Patch and
    /// others.
    /// </summary>
    public enum HTTPMethods
    {
        Get,
        Post,
    }

    /// <summary>
    /// BestHTTP also has states such as Queued, Aborted, ConnectionTimedOut and TimedOut; here any
    /// failure, a timeout included, ends in Error.
    /// </summary>
    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error,
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = method;
            Callback = callback;
        }

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public OnRequestFinishedDelegate Callback { get; private set; }
        public HTTPRequestStates State { get; internal set; }
        public Exception Exception { get; internal set; }
    }

    public class HTTPResponse
    {
        public HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data;
        }

        public int StatusCode { get; private set; }
        public byte[] Data { get; private set; }

        public bool IsSuccess
        {
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        public Texture2D DataAsTexture2D
        {
            get
            {
                Texture2D tex = new Texture2D(0, 0);
                tex.LoadImage(Data);
                return tex;
            }
        }
    }

    public static class HTTPManager
    {
        /// <summary>
        /// BestHTTP's default request timeout is 60 seconds; here the shared client gives up after
        /// 30.
        /// </summary>
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static ConcurrentQueue<Action> s_finished = new ConcurrentQueue<Action>();
        static GameObject s_delegator;

        public static void SendRequest(HTTPRequest request)
        {
            EnsureDelegator();
            request.State = HTTPRequestStates.Processing;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Finish(request, null, new HttpRequestException("no network"));
                return;
            }
            HttpMethod method = request.MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get;
            s_client.SendAsync(new HttpRequestMessage(method, request.Uri)).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Finish(request, null, t.Exception.InnerException);
                    return;
                }
                byte[] body = t.Result.Content.ReadAsByteArrayAsync().Result;
                Finish(request, new HTTPResponse((int)t.Result.StatusCode, body), null);
            });
        }

        static void Finish(HTTPRequest request, HTTPResponse response, Exception error)
        {
            s_finished.Enqueue(() =>
            {
                request.State = error == null ? HTTPRequestStates.Finished : HTTPRequestStates.Error;
                request.Exception = error;
                if (request.Callback != null)
                {
                    request.Callback(request, response);
                }
            });
        }

        /// <summary>Runs the callbacks of finished requests; called each frame.</summary>
        public static void OnUpdate()
        {
            Action done;
            while (s_finished.TryDequeue(out done))
            {
                done();
            }
        }

        static void EnsureDelegator()
        {
            if (s_delegator == null)
            {
                s_delegator = new GameObject("HTTP Update Delegator") { hideFlags = HideFlags.HideAndDontSave };
                s_delegator.AddComponent<HTTPUpdateDelegator>();
            }
        }
    }

    public class HTTPUpdateDelegator : MonoBehaviour
    {
        void Update()
        {
            HTTPManager.OnUpdate();
        }
    }
}

namespace BestHTTP.Caching
{
    public class HTTPCacheFileInfo
    {
        internal HTTPCacheFileInfo(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public Stream GetBodyStream(out int length)
        {
            FileStream stream = File.OpenRead(Path);
            length = (int)stream.Length;
            return stream;
        }
    }

    public static class HTTPCacheService
    {
        static string Folder
        {
            get { return System.IO.Path.Combine(Application.persistentDataPath, "HTTPCache"); }
        }

        static string FileFor(Uri uri)
        {
            byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(uri.ToString()));
            return System.IO.Path.Combine(Folder, Convert.ToHexString(hash));
        }

        public static HTTPCacheFileInfo GetEntity(Uri uri)
        {
            string file = FileFor(uri);
            return File.Exists(file) ? new HTTPCacheFileInfo(file) : null;
        }

        public static void Store(Uri uri, HTTPMethods method, HTTPResponse response)
        {
            if (method == HTTPMethods.Get && response != null && response.IsSuccess)
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllBytes(FileFor(uri), response.Data);
            }
        }
    }
}
