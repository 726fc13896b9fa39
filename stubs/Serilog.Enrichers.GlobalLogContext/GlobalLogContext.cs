// Stands in for Serilog.Enrichers.GlobalLogContext (Serilog.Context.GlobalLogContext): properties
// pushed here reach every event written afterwards, on any thread, through the enricher added by
// FromGlobalLogContext; disposing the returned handle removes the property again.
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Generic;

namespace Serilog.Context
{
    public static class GlobalLogContext
    {
        private static readonly object Sync = new object();
        private static readonly List<Entry> Entries = new List<Entry>();

        private sealed class Entry
        {
            public string Name;
            public object Value;
            public bool Destructure;
        }

        private sealed class Handle : IDisposable
        {
            private Entry entry;
            public Handle(Entry entry) { this.entry = entry; }
            public void Dispose()
            {
                lock (Sync)
                {
                    if (entry != null) Entries.Remove(entry);
                    entry = null;
                }
            }
        }

        /// <summary>Adds a property to all later events; the latest push of a name wins.</summary>
        public static IDisposable PushProperty(string name, object value, bool destructureObjects = false)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            var entry = new Entry { Name = name, Value = value, Destructure = destructureObjects };
            lock (Sync)
            {
                Entries.Add(entry);
            }
            return new Handle(entry);
        }

        internal static void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            Entry[] snapshot;
            lock (Sync)
            {
                snapshot = Entries.ToArray();
            }
            // Newest first and only if absent: the event's own and the local context's properties
            // win, and among global pushes of one name the latest wins.
            for (int i = snapshot.Length - 1; i >= 0; i--)
            {
                var entry = snapshot[i];
                logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(entry.Name, entry.Value, entry.Destructure));
            }
        }
    }

    internal sealed class GlobalLogContextEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
            => GlobalLogContext.Enrich(logEvent, propertyFactory);
    }
}
