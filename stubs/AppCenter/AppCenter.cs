// Stand-in for the AppCenter SDK (Microsoft.AppCenter, Microsoft.AppCenter.Analytics, Microsoft.AppCenter.Crashes):
// the members the project calls; events are printed and kept instead of being sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.WriteLine("[AppCenter] started: " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>Every tracked event, oldest first, with a copy of its properties.</summary>
        public static readonly List<(string Name, IDictionary<string, string> Properties)> Events =
            new List<(string Name, IDictionary<string, string> Properties)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var copy = new Dictionary<string, string>(properties ?? new Dictionary<string, string>());
            lock (Events) Events.Add((name, copy));
            Console.WriteLine($"[Analytics] {name} " + string.Join(", ", copy.Select(p => $"{p.Key}={p.Value}")));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
