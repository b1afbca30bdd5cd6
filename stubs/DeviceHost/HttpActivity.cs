// Stand-in for what a device's network indicator knows: how many HTTP requests of this process are in flight,
// counted from System.Net.Http's diagnostic events, so the host can wait for background work to settle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace DeviceHost
{
    public sealed class HttpActivity : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int _inFlight;
        static int _started;

        public static int InFlight => Volatile.Read(ref _inFlight);

        public static void Start()
        {
            if (Interlocked.Exchange(ref _started, 1) == 0)
                DiagnosticListener.AllListeners.Subscribe(new HttpActivity());
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref _inFlight);
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref _inFlight);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
