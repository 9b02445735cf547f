// Stand-in for the Unity engine (UnityEngine): WWW, a real HTTP GET through HttpClient, with the
// response header keys upper-cased as the engine gives them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task m_task;

        public WWW(string url)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            m_task = Fetch();
        }

        async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage r = await s_client.GetAsync(url).ConfigureAwait(false))
                {
                    foreach (var h in r.Headers.Concat(r.Content.Headers))
                        responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    responseHeaders["STATUS"] = "HTTP/1.1 " + (int)r.StatusCode + " " + r.ReasonPhrase;
                    text = await r.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e) { error = e.Message; }
        }

        public string url { get; private set; }
        public bool isDone { get { return m_task.IsCompleted; } }
        public string text { get; private set; }
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }
        public override bool keepWaiting { get { return !isDone; } }
        /// <summary>
        /// Does nothing here, so a pending request keeps running; Unity's WWW aborts it.
        /// </summary>
        public void Dispose() { }
    }
}
