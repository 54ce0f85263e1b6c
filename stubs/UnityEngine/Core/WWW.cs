// Stand-in for Unity's WWW: a real HTTP GET in the background (env UNITY_WWW_HOST redirects scheme://host:port).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        readonly Task<string> task;
        string err, txt = "";
        bool done;

        public WWW(string url)
        {
            try
            {
                var host = Environment.GetEnvironmentVariable("UNITY_WWW_HOST");
                if (!string.IsNullOrEmpty(host)) url = host.TrimEnd('/') + new Uri(url).PathAndQuery;
                task = http.GetStringAsync(url);
            }
            catch (Exception e) { task = Task.FromException<string>(e); }
        }

        /// <summary>Waits a little for the request so runs don't depend on wall-clock timing.</summary>
        public bool isDone
        {
            get
            {
                if (done) return true;
                try { task.Wait(4000); } catch { }
                if (!task.IsCompleted) return false;
                done = true;
                if (task.IsCompletedSuccessfully) txt = task.Result;
                else err = task.Exception?.GetBaseException().Message ?? "request failed";
                return true;
            }
        }
        public string error => isDone ? err : null;
        public string text => isDone ? txt : "";
        public void Dispose() { }
    }
}
