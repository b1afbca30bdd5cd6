// Stand-in for Microsoft.AppCenter (App Center SDK): AppCenter.Start, the only member the telemetry code calls.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Starts the App Center services. The app secret is not used, as nothing is sent. Services
    /// not passed to Start stay off, so events tracked through them before Start are dropped.
    /// </summary>
    public static class AppCenter
    {
        static readonly object Sync = new object();
        static readonly HashSet<Type> StartedServices = new HashSet<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            lock (Sync)
            {
                foreach (var service in services ?? new Type[0])
                    StartedServices.Add(service);
            }
        }

        internal static bool IsStarted(Type service)
        {
            lock (Sync)
            {
                return StartedServices.Contains(service);
            }
        }
    }
}
