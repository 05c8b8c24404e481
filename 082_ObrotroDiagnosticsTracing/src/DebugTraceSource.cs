/*
 * Provides a TraceSource whose level methods exist only in DEBUG builds, since
 * Conditional("DEBUG") drops every call to them from callers compiled without that symbol. Each
 * level method checks its category bit in m_categoryFilter: if the bit is set, the event goes
 * through TraceEvent to the listeners; if not, and in-memory tracing is on, it is written into a
 * slot of the shared in-memory ring buffer instead. Both constructors call Init, which seeds the
 * filter from the switch level and registers ChangeCategoryFilter with every CtxTraceListener.
 * Through that callback a listener can later narrow the filter and turn in-memory capture on or
 * off.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Obrotro.Diagnostics.Tracing
{
    public class DebugTraceSource : TraceSource, ITraceProviderInfo
    {
        /// <summary>
        /// Current set of categories sent to listeners; Init replaces this default, and
        /// ChangeCategoryFilter rewrites it whenever a listener calls back.
        /// </summary>
        private TraceCategoryIds m_categoryFilter = TraceCategoryIds.All;

        /// <summary>
        /// The module name for trace generating.
        /// </summary>
        public string ModuleName
        {
            get
            {
                // The module name is simply the TraceSource name given to the constructor.
                return Name;
            }
        }

        /// <summary>
        /// The module Guid for trace generating.
        /// </summary>
        public string ModuleGuid
        {
            get
            {
                // The first CtxTraceListener found supplies the module Guid, so listener order
                // decides which one wins when there are several.
                foreach (var listener in Listeners)
                {
                    if (listener is CtxTraceListener)
                        return ((CtxTraceListener)listener).ModuleGuid;
                }

                // Reached only when no CtxTraceListener is attached, so the GUID is built from the
                // source name.
                return Rfc4122.GenerateGuidFromName(Name).ToString();
            }
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="TraceSource"/> class, specifying the name of the source.
        /// </summary>
        /// <param name="name">The name of the source.</param>
        /// <PermissionSet>
        ///   <IPermission class="System.Security.Permissions.CodeAccessSecurityAttribute, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true" Flags="UnmanagedCode, ControlEvidence" />
        /// </PermissionSet>
        public DebugTraceSource(string name)
            : base(name)
        {
            // Init runs after the base constructor, so Switch and Listeners already hold their
            // configured values when it reads them.
            Init();
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="TraceSource"/> class with a name and a default source level.
        /// </summary>
        /// <param name="name">The name of the source.</param>
        /// <param name="defaultLevel">The default source level of the <see cref="SourceSwitch">source switch</see>. </param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is null. </exception>
        /// <exception cref="ArgumentException"><paramref name="name"/> is an empty string (""). </exception>
        /// <PermissionSet>
        ///   <IPermission class="System.Security.Permissions.CodeAccessSecurityAttribute, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true" Flags="UnmanagedCode, ControlEvidence" />
        /// </PermissionSet>
        public DebugTraceSource(string name, SourceLevels defaultLevel)
            : base(name, defaultLevel)
        {
            Init();
        }

        private void Init()
        {
            // The switch level bits are cast straight to category bits, so until a listener calls
            // back the filter mirrors the switch.
            m_categoryFilter = (TraceCategoryIds)Switch.Level;

            // Only CtxTraceListener instances get the callback, so other listeners can never
            // change this source's filter.
            foreach (var listener in Listeners)
            {
                if (listener is CtxTraceListener)
                    ((CtxTraceListener)listener).SetChangeCategoryFilterCallback(ChangeCategoryFilter);
            }
        }

        private void ChangeCategoryFilter(ITraceProvider provider, TraceCategoryIds categoryFilter)
        {
            // A category stays enabled only if both the switch level and the listener's requested
            // filter contain it.
            m_categoryFilter = (TraceCategoryIds)((int)(Switch.Level) & (int)categoryFilter);

            // Critical is forced back on whenever the switch includes Critical, even if the
            // requested filter left it out.
            if ((Switch.Level & SourceLevels.Critical) != 0)
                m_categoryFilter |= TraceCategoryIds.Critical;

            // Uses the requested filter, not the intersected one, so categories blocked by the
            // switch can still be captured in memory by the else branch of each trace method.
            InMemoryTracing.SetTraceInMemory(provider, categoryFilter != TraceCategoryIds.None);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("DEBUG")]
        public void TraceVerbose(string message)
        {
            // Same pattern as every level method below: listeners first, and the in-memory buffer
            // only when the category is filtered out.
            if ((m_categoryFilter & TraceCategoryIds.Verbose) != 0)
            {
                TraceEvent(TraceEventType.Verbose, 0, message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer inMemoryTracingBuffer = InMemoryTracing.s_buffer;
                // Interlocked.Increment gives each concurrent caller its own slot number, and the
                // modulo wraps it onto the ring; with a buffer size of 4, Slot going from 4 to 5
                // writes index 1 and overwrites the older record there.
                InMemoryTracingRecord record = inMemoryTracingBuffer.Records[Interlocked.Increment(ref inMemoryTracingBuffer.Slot) % InMemoryTracing.s_bufferSize];
                // The single-message overload stores null arguments alongside the message.
                record.Load(this, TraceCategory.Verbose, message, null);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceVerbose(string format, params object[] arguments)
        {
            if ((m_categoryFilter & TraceCategoryIds.Verbose) != 0)
            {
                TraceEvent(TraceEventType.Verbose, 0, format, arguments);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer inMemoryTracingBuffer = InMemoryTracing.s_buffer;
                InMemoryTracingRecord record = inMemoryTracingBuffer.Records[Interlocked.Increment(ref inMemoryTracingBuffer.Slot) % InMemoryTracing.s_bufferSize];
                record.Load(this, TraceCategory.Verbose, format, arguments);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceInformation(string message)
        {
            if ((m_categoryFilter & TraceCategoryIds.Information) != 0)
            {
                TraceEvent(TraceEventType.Information, 0, message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer inMemoryTracingBuffer = InMemoryTracing.s_buffer;
                InMemoryTracingRecord record = inMemoryTracingBuffer.Records[Interlocked.Increment(ref inMemoryTracingBuffer.Slot) % InMemoryTracing.s_bufferSize];
                record.Load(this, TraceCategory.Information, message, null);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceInformation(string format, params object[] arguments)
        {
            if ((m_categoryFilter & TraceCategoryIds.Information) != 0)
            {
                TraceEvent(TraceEventType.Information, 0, format, arguments);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer inMemoryTracingBuffer = InMemoryTracing.s_buffer;
                InMemoryTracingRecord record = inMemoryTracingBuffer.Records[Interlocked.Increment(ref inMemoryTracingBuffer.Slot) % InMemoryTracing.s_bufferSize];
                record.Load(this, TraceCategory.Information, format, arguments);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceWarning(string message)
        {
            if ((m_categoryFilter & TraceCategoryIds.Warning) != 0)
            {
                TraceEvent(TraceEventType.Warning, 0, message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer inMemoryTracingBuffer = InMemoryTracing.s_buffer;
                InMemoryTracingRecord record = inMemoryTracingBuffer.Records[Interlocked.Increment(ref inMemoryTracingBuffer.Slot) % InMemoryTracing.s_bufferSize];
                record.Load(this, TraceCategory.Warning, message, null);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceWarning(string format, params object[] arguments)
        {
            if ((m_categoryFilter & TraceCategoryIds.Warning) != 0)
            {
                TraceEvent(TraceEventType.Warning, 0, format, arguments);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer inMemoryTracingBuffer = InMemoryTracing.s_buffer;
                InMemoryTracingRecord record = inMemoryTracingBuffer.Records[Interlocked.Increment(ref inMemoryTracingBuffer.Slot) % InMemoryTracing.s_bufferSize];
                record.Load(this, TraceCategory.Warning, format, arguments);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceError(string message)
        {
            if ((m_categoryFilter & TraceCategoryIds.Error) != 0)
            {
                TraceEvent(TraceEventType.Error, 0, message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer inMemoryTracingBuffer = InMemoryTracing.s_buffer;
                InMemoryTracingRecord record = inMemoryTracingBuffer.Records[Interlocked.Increment(ref inMemoryTracingBuffer.Slot) % InMemoryTracing.s_bufferSize];
                record.Load(this, TraceCategory.Error, message, null);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceError(string format, params object[] arguments)
        {
            if ((m_categoryFilter & TraceCategoryIds.Error) != 0)
            {
                TraceEvent(TraceEventType.Error, 0, format, arguments);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer inMemoryTracingBuffer = InMemoryTracing.s_buffer;
                InMemoryTracingRecord record = inMemoryTracingBuffer.Records[Interlocked.Increment(ref inMemoryTracingBuffer.Slot) % InMemoryTracing.s_bufferSize];
                record.Load(this, TraceCategory.Error, format, arguments);
            }
        }

        /// <summary>
        /// Returns null, and a using statement over null skips Dispose, so callers can wrap a block
        /// without any entry/exit being traced.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceEntryExit TraceEntryExit([CallerMemberName] string message = "")
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceEntryExit TraceEntryExit(string format, params object[] arguments)
        {
            return null;
        }

        /// <summary>
        /// The stopwatch overloads also return null, so no timing is taken or reported from this
        /// class.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceStopwatch TracePerformance(string message)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceStopwatch TracePerformance(string format, params object[] arguments)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceStopwatch TracePerformance(TraceSourcePostStopAction postStopAction)
        {
            return null;
        }
    }
}
