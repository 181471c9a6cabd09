// Stand-in for the engine's tracking of web requests: frames wait for HTTP calls in flight, so that simulated time never runs ahead of them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    internal sealed class HttpTracker : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static int inFlight;
        private static int finished;

        static HttpTracker() => DiagnosticListener.AllListeners.Subscribe(new HttpTracker());

        internal static void WaitIdle()
        {
            var clock = Stopwatch.StartNew();
            while (Volatile.Read(ref inFlight) > 0 && clock.Elapsed.TotalSeconds < 30)
            {
                Thread.Sleep(1);
            }
            if (Interlocked.Exchange(ref finished, 0) > 0)
            {
                Thread.Sleep(5);
            }
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this);
            }
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref inFlight);
            }
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                Interlocked.Decrement(ref inFlight);
                Interlocked.Exchange(ref finished, 1);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
