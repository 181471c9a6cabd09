// Stand-in for Unity's UnityEngine.WWW: a real HTTP GET (engine not available here).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        private readonly Task request;

        public WWW(string url)
        {
            request = Get(url);
        }

        private async Task Get(string url)
        {
            try
            {
                using HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false);
                text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                text = "";
                error = e.Message;
            }
        }

        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone => request.IsCompleted;
        public override bool keepWaiting => !isDone;

        // The response is released as soon as it is read: nothing is left to free.
        public void Dispose()
        {
        }
    }
}
