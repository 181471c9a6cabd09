// Stand-in for the engine's tracking of web requests: frames wait for HTTP calls in flight, so that simulated time never runs ahead of them.
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Threading;

namespace UnityEngine
{
    internal sealed class HttpTracker : EventListener
    {
        private static readonly HttpTracker instance = new HttpTracker();
        private static int inFlight;
        private static int finished;

        /// <summary>
        /// Unity never blocks a frame on web requests; this waits until none are in flight or 30 s
        /// pass, plus 2 ms if one finished since the last wait.
        /// </summary>
        internal static void WaitIdle()
        {
            var clock = Stopwatch.StartNew();
            while (Volatile.Read(ref inFlight) > 0 && clock.Elapsed.TotalSeconds < 30)
            {
                Thread.Sleep(1);
            }
            if (Interlocked.Exchange(ref finished, 0) > 0)
            {
                Thread.Sleep(2);
            }
        }

        protected override void OnEventSourceCreated(EventSource source)
        {
            if (source.Name == "System.Net.Http")
            {
                EnableEvents(source, EventLevel.Informational);
            }
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (e.EventName == "RequestStart")
            {
                Interlocked.Increment(ref inFlight);
            }
            else if (e.EventName == "RequestStop")
            {
                if (Interlocked.Decrement(ref inFlight) < 0)
                {
                    Interlocked.Exchange(ref inFlight, 0);
                }
                Interlocked.Exchange(ref finished, 1);
            }
        }
    }
}
