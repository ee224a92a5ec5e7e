// Stand-in for Proyecto26's RestClient and the RSG promises it returns: real HTTP (HttpClient) to
// the URL given; the answer is handed over on the next frame, on the frame loop, read with
// Newtonsoft.Json (an absent key stays null). A status of 400 or more, or no answer, rejects the
// promise with a RequestException.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace RSG
{
    public interface IPromise
    {
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<PromisedT>
    {
        IPromise Then(Action<PromisedT> onResolved);
    }

    /// <summary>A promise settled once; Then and Catch run in order, once, and an exception thrown in Then reaches Catch.</summary>
    public class Promise<T> : IPromise<T>, IPromise
    {
        enum State { Pending, Resolved, Rejected }
        State state;
        T value;
        Exception error;
        readonly List<Action> waiting = new List<Action>();
        Action<T> onResolved;
        Promise<T> next;

        public void Resolve(T v) { Settle(State.Resolved, v, null); }
        public void Reject(Exception e) { Settle(State.Rejected, default(T), e); }

        void Settle(State s, T v, Exception e)
        {
            if (state != State.Pending) return;
            state = s; value = v; error = e;
            foreach (Action a in waiting) a();
            waiting.Clear();
        }

        void When(Action a) { if (state == State.Pending) waiting.Add(a); else a(); }

        public IPromise Then(Action<T> resolved)
        {
            var result = new Promise<T>();
            When(() =>
            {
                if (state == State.Rejected) { result.Reject(error); return; }
                try { resolved(value); result.Resolve(value); }
                catch (Exception e) { result.Reject(e); }
            });
            return result;
        }

        public IPromise Catch(Action<Exception> rejected)
        {
            var result = new Promise<T>();
            When(() =>
            {
                if (state == State.Resolved) { result.Resolve(value); return; }
                try { rejected(error); result.Resolve(default(T)); }
                catch (Exception e) { result.Reject(e); }
            });
            return result;
        }
    }
}

namespace Proyecto26
{
    public class RequestHelper
    {
        public string Uri { get; set; }
        public string Method { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public object Body { get; set; }
        public string BodyString { get; set; }
    }

    public class ResponseHelper
    {
        public long StatusCode { get; internal set; }
        public string Text { get; internal set; }
    }

    public class RequestException : Exception
    {
        public long StatusCode { get; private set; }
        public string ServerMessage { get; private set; }
        public RequestException(string message, long statusCode, string serverMessage) : base(message)
        {
            StatusCode = statusCode;
            ServerMessage = serverMessage;
        }
    }

    public static class RestClient
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static RSG.IPromise<T> Get<T>(string url) { return Get<T>(new RequestHelper { Uri = url }); }
        public static RSG.IPromise<T> Get<T>(RequestHelper options) { return Request<T>(options, "GET"); }
        public static RSG.IPromise<T> Post<T>(RequestHelper options) { return Request<T>(options, "POST"); }
        public static RSG.IPromise<T> Put<T>(RequestHelper options) { return Request<T>(options, "PUT"); }

        public static void Delete(RequestHelper options, Action<RequestException, ResponseHelper> callback)
        {
            Send(options, "DELETE", callback);
        }

        static RSG.IPromise<T> Request<T>(RequestHelper options, string method)
        {
            var promise = new RSG.Promise<T>();
            Send(options, method, (error, response) =>
            {
                if (error != null) { promise.Reject(error); return; }
                T model;
                // Newtonsoft also fills public properties and dictionaries here. Unity's
                // JsonUtility, the reader Proyecto26 uses, leaves those untouched.
                try { model = JsonConvert.DeserializeObject<T>(response.Text); }
                catch (Exception e) { promise.Reject(e); return; }
                promise.Resolve(model);
            });
            return promise;
        }

        /// <summary>Sends now; calls back on the next frame with (error, response).</summary>
        static void Send(RequestHelper options, string method, Action<RequestException, ResponseHelper> callback)
        {
            // A Method set on the options wins here over the verb of the call. Proyecto26's Get,
            // Post, Put and Delete write their own verb into the options.
            var message = new HttpRequestMessage(new HttpMethod(options.Method ?? method), options.Uri);
            string body = !string.IsNullOrEmpty(options.BodyString) ? options.BodyString
                        : options.Body != null ? JsonUtility.ToJson(options.Body) : null;
            if (body != null || message.Method != HttpMethod.Get && message.Method != HttpMethod.Delete)
                message.Content = new StringContent(body ?? "", Encoding.UTF8, "application/json");
            if (options.Headers != null)
                foreach (var h in options.Headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Task<(long, string)> task = Exchange(message);
            EngineHost.WhenDone(task, () =>
            {
                if (task.IsFaulted)
                {
                    callback(new RequestException(task.Exception.InnerException.Message, 0, null), null);
                    return;
                }
                (long code, string text) = task.Result;
                var response = new ResponseHelper { StatusCode = code, Text = text };
                if (code >= 400) callback(new RequestException("HTTP/1.1 " + code, code, text), response);
                else callback(null, response);
            });
        }

        static async Task<(long, string)> Exchange(HttpRequestMessage message)
        {
            using (message)
            using (HttpResponseMessage response = await client.SendAsync(message))
                return ((long)response.StatusCode, await response.Content.ReadAsStringAsync());
        }
    }
}
