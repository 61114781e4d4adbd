// Stand-in for the analytics service client: records and reports what it is sent, sends nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalviBex
{
    /// <summary>
    /// The analytics client: TrackEvent queues an event, ArchiveEvents saves the queue. Here each
    /// call is recorded for tests and reported as one line.
    /// </summary>
    public static class Facade
    {
        static int s_Queued;

        /// <summary>Every event tracked since the last Reset, in order.</summary>
        public static List<(string Name, Dictionary<string, object> Properties)> Events { get; } = new List<(string, Dictionary<string, object>)>();
        /// <summary>How many times ArchiveEvents ran since the last Reset.</summary>
        public static int ArchiveCount { get; private set; }
        /// <summary>Host/test switch: TrackEvent throws instead of recording, as an unreachable service would.</summary>
        public static bool ThrowOnTrack { get; set; }

        public static void TrackEvent(string eventName, Dictionary<string, object> properties)
        {
            if (ThrowOnTrack) throw new InvalidOperationException("analytics: service unavailable");
            Events.Add((eventName, properties));
            s_Queued++;
            string text = string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            Host.Report("analytics: track " + eventName + " {" + text.Replace("\r", "").Replace("\n", "\\n") + "}");
        }

        public static void ArchiveEvents()
        {
            ArchiveCount++;
            Host.Report("analytics: archive " + s_Queued + " events");
            s_Queued = 0;
        }

        /// <summary>Forgets every recorded call and turns ThrowOnTrack off.</summary>
        public static void Reset()
        {
            Events.Clear();
            ArchiveCount = 0;
            s_Queued = 0;
            ThrowOnTrack = false;
        }
    }
}
