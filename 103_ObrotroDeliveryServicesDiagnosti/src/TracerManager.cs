/*
 * Keeps a process-wide, case-insensitive registry of Tracer objects keyed by name, seeded once at
 * type initialization from the source names declared under system.diagnostics/sources in the
 * application configuration. GetTracer looks a name up under a read lock and only on a miss takes
 * the write lock to add one. Tracers copies the values into a new list under the read lock.
 * AttachTraceListener and DetachTraceListener walk that copy, so listener changes happen outside
 * the lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;
using LockingHelpers = Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;

namespace Obrotro.DeliveryServices.Diagnostics
{
    [Localizable(false)]
    public static class TracerManager
    {
        #region Constants

        private const string SystemDiagnosticsSectionName = "system.diagnostics";
        private const string SourcesCollectionName = "sources";
        private const string NameAttributeName = "name";

        #endregion

        #region Variables
        /// <summary>
        /// Shared by every thread and guarded by readerWriterLock; keys compare OrdinalIgnoreCase,
        /// so "Foo" and "foo" map to the same Tracer.
        /// </summary>
        private static readonly Dictionary<string, Tracer> tracers;
        private static readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        #endregion

        #region Constants

        public static readonly string OBROTRO_PREFIX = "Obrotro.DeliveryServices.";
        #endregion

        #region Constructor
        static TracerManager()
        {
            // If the configuration lists two sources whose names differ only by case, ToDictionary
            // throws on the duplicate key and the type initializer fails.
            tracers = ParseTraceSourceNamesFromConfig().ToDictionary(name => name, name => new Tracer(name), StringComparer.OrdinalIgnoreCase);
        }
        #endregion

        #region Static Methods

        public static Tracer GetTracer(string tracerName)
        {
            // An empty name is rejected with the same ArgumentNullException as null.
            if (string.IsNullOrEmpty(tracerName)) throw new ArgumentNullException("tracerName");

            //try get the existing first and only for a read lock
            using (LockingHelpers.ReadLocker readerLock = new LockingHelpers.ReadLocker(readerWriterLock))
            {
                // Returning from inside the using block still disposes the read locker before the
                // caller gets the tracer.
                readerLock.EnterReadLock();
                Tracer tracer = tracers.GetOrDefault(tracerName);
                if (tracer != null) return tracer;
            }

            //must be being asked for a new tracer so create and return
            using (LockingHelpers.WriteLocker lockObj = new LockingHelpers.WriteLocker(readerWriterLock))
            {
                // The read block has already closed at this point, which matters because
                // ReaderWriterLockSlim under its default policy throws when a thread holding the
                // read lock asks for the write lock.
                lockObj.EnterWriteLock();
                return tracers.GetOrCreate(tracerName, () => new Tracer(tracerName));
            }
        }

        #endregion

        #region Properties

        public static List<Tracer> Tracers
        {
            get
            {
                using (LockingHelpers.ReadLocker readerLock = new LockingHelpers.ReadLocker(readerWriterLock))
                {
                    readerLock.EnterReadLock();
                    // ToList builds a copy, so callers can iterate it after the lock is released
                    // while other threads add tracers.
                    return tracers.Values.Where(tr => tr != null).ToList();
                }
            }
        }

        #endregion

        #region Methods

        public static void AttachTraceListener(TraceListener listener)
        {
            if (listener == null) throw new ArgumentNullException("listener");
            // Only tracers registered when the snapshot is taken get the listener; a tracer
            // created later by GetTracer does not receive it.
            foreach (var tracer in Tracers)
            {
                TraceListenerCollection listeners = tracer.Listeners;
                if (listeners == null)
                    continue;

                // The Contains check keeps repeated attach calls from adding the same listener
                // twice to one tracer.
                if (!listeners.Contains(listener))
                    listeners.Add(listener);
            }
        }

        public static void DetachTraceListener(TraceListener listener)
        {
            if (listener == null) throw new ArgumentNullException("listener");
            foreach (var tracer in Tracers)
            {
                TraceListenerCollection listeners = tracer.Listeners;
                if (listeners == null)
                    continue;

                if (listeners.Contains(listener))
                    listeners.Remove(listener);
            }
        }

        private static IEnumerable<string> ParseTraceSourceNamesFromConfig()
        {
            // Each lookup failure below logs a warning and returns an empty list, so the static
            // constructor builds an empty registry instead of throwing.
            var section = ConfigurationManager.GetSection(SystemDiagnosticsSectionName) as ConfigurationSection;
            if (section == null)
            {
                Trace.TraceWarning("TraceManager.AddTraceSourcesFromConfig() Failed to find system.diagnostics configuration section");
                return new List<string>();
            }

            var property = section.ElementInformation.Properties[SourcesCollectionName];
            if (property == null)
            {
                Trace.TraceWarning("TraceManager.AddTraceSourcesFromConfig() Failed to find system.diagnostics/sources");
                return new List<string>();
            }

            var elementCollection = property.Value as ConfigurationElementCollection;
            if (elementCollection == null)
            {
                Trace.TraceWarning("TraceManager.AddTraceSourcesFromConfig() Failed to find sources collection");
                return new List<string>();
            }

            // Elements without a usable name map to null and are dropped here, so one bad source
            // entry does not stop the others from loading.
            var tracerNames =
                elementCollection
                .Cast<ConfigurationElement>()
                .Select(ParseSourceNameFromConfig)
                .Where(name => name != null)
                .ToList();
            return tracerNames;
        }

        private static string ParseSourceNameFromConfig(ConfigurationElement sourceElement)
        {
            if (sourceElement == null)
            {
                Trace.TraceWarning("TraceManager.AddTraceSourceFromConfig() Source element was null, ignore...");
                return null;
            }

            var nameProperty = sourceElement.ElementInformation.Properties[NameAttributeName];
            if (nameProperty == null)
            {
                Trace.TraceWarning("TraceManager.AddTraceSourceFromConfig() Name Property was null, ignore...");
                return null;
            }

            string name = nameProperty.Value as string;
            // A name that is present but empty is skipped the same way as a missing one.
            if (string.IsNullOrEmpty(name))
            {
                Trace.TraceWarning("TraceManager.AddTraceSourceFromConfig() Name was null, ignore...");
                return null;
            }

            return name;
        }
        #endregion
    }
}
