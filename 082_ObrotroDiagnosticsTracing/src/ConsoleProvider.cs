/*
 * A trace listener that prints lines shaped "[module] [category] message" to the console. Lines
 * are red for categories whose index is below Warning's, yellow for Warning, and uncolored for the
 * rest. Every Trace method and ListenerWrite funnel into Write, which formats the line and prints
 * it. When the "synchronized" setting is on, printing happens under a static lock shared by all
 * instances. That setting is read in InitializeProvider and defaults to on when absent. Create
 * returns an already registered instance for a name if one exists; otherwise it builds a new one
 * from default settings.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using static Obrotro.Diagnostics.Tracing.TraceModules;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// A very simple console based trace listener.
    /// </summary>
    public class ConsoleProvider : CtxTraceListener, ITraceProvider, ITraceProviderInfo
    {
        /// <summary>
        /// {0} is the module name, {1} the category name and {2} the message. For example, module
        /// "Net" with a warning "timeout" prints "[Net] [&lt;warning's name&gt;] timeout".
        /// </summary>
        private const string c_format = "[{0}] [{1}] {2}";

        private const string SynchronizedAttribute = "synchronized";
        /// <summary>
        /// Stays false until InitializeProvider runs, so before that, writes take no lock and
        /// IsThreadSafe reports false.
        /// </summary>
        private bool m_isSynchronized;

        /// <summary>
        /// Static and shared by every instance, so color changes from different ConsoleProvider
        /// objects are serialized against each other.
        /// </summary>
        public static readonly object Sync = typeof(ConsoleProvider);

        #region Write functions

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string message)
        {
            Write(TraceCategory.Verbose, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string format, params object[] args)
        {
            Write(TraceCategory.Verbose, string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string message)
        {
            Write(TraceCategory.Information, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string format, params object[] args)
        {
            Write(TraceCategory.Information, string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string message)
        {
            Write(TraceCategory.Warning, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string format, params object[] args)
        {
            Write(TraceCategory.Warning, string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string message)
        {
            Write(TraceCategory.Error, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string format, params object[] args)
        {
            Write(TraceCategory.Error, string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit([CallerMemberName] string message = "" /* string.Empty does not inline, https://github.com/dotnet/coreclr/pull/2163 */)
        {
            Write(TraceCategory.EntryExit, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string format, params object[] args)
        {
            Write(TraceCategory.EntryExit, string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string message)
        {
            Write(TraceCategory.Performance, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string format, params object[] args)
        {
            Write(TraceCategory.Performance, string.Format(null, format, args));
        }
        #endregion
        /// <summary>
        /// Reports the synchronized setting, not a fixed value.
        /// </summary>
        public override bool IsThreadSafe
        {
            get { return m_isSynchronized; }
        }

        public override void ListenerWrite(TraceEventCache eventCache, string source, TraceCategory traceCategory, string message)
        {
            // Initializing first means the synchronized setting has been read before the first
            // line a listener prints.
            InitializeListenerIfNeeded();
            Write(traceCategory, message);
        }

        public void Write(TraceCategory traceCategory, string message)
        {
            try
            {
                // Formatting happens before any lock is taken, which keeps the locked section down
                // to the console calls.
                message = string.Format(null, c_format, m_moduleName, traceCategory.Name, message);
                if (m_isSynchronized)
                {
                    // Holding the lock across setting the color, writing and resetting it stops
                    // another thread's line from picking up or clearing this color.
                    lock (Sync)
                    {
                        // Ordering uses TraceCategory.Index. Indices below Warning's print red,
                        // above it print in the default color, and Warning itself prints yellow.
                        if (traceCategory.Index < TraceCategory.Warning.Index)
                        {
                            System.Console.ForegroundColor = ConsoleColor.Red;
                            System.Console.WriteLine(message);
                            System.Console.ResetColor();
                        }
                        else if (traceCategory.Index > TraceCategory.Warning.Index)
                        {
                            System.Console.WriteLine(message);
                        }
                        else
                        {
                            System.Console.ForegroundColor = ConsoleColor.Yellow;
                            System.Console.WriteLine(message);
                            System.Console.ResetColor();
                        }
                    }
                }
                else
                {
                    // This is the same branch logic as the locked path, without the lock;
                    // concurrent writers can mix colors here.
                    if (traceCategory.Index < TraceCategory.Warning.Index)
                    {
                        System.Console.ForegroundColor = ConsoleColor.Red;
                        System.Console.WriteLine(message);
                        System.Console.ResetColor();
                    }
                    else if (traceCategory.Index > TraceCategory.Warning.Index)
                    {
                        System.Console.WriteLine(message);
                    }
                    else
                    {
                        System.Console.ForegroundColor = ConsoleColor.Yellow;
                        System.Console.WriteLine(message);
                        System.Console.ResetColor();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, from formatting or the console, is reported through
                // TraceModules.System rather than thrown to the caller.
                TraceModules.System.TraceError(ex.ToString());
            }
        }

        /// <summary>
        /// A name that is already registered returns that instance. The cast throws if the
        /// registered listener with that name is not a ConsoleProvider.
        /// </summary>
        public static ConsoleProvider Create(string name)
        {
            CtxTraceListener traceListener;
            if (LookupInstance(name, out traceListener))
            {
                return ((ConsoleProvider)traceListener);
            }

            var tempProvider = new ConsoleProvider(name);
            // The getter returns null for every key, so synchronized falls back to true; false
            // passes isListener as false.
            tempProvider.InitializeProvider((context, key) => null, false);
            return tempProvider;
        }

        public ConsoleProvider()
        {
        }

        public ConsoleProvider(string name)
            : base(name)
        {
        }

        protected override string[] GetSupportedAttributes()
        {
            // Lists the configuration attributes this provider accepts: the base enabled flag and
            // "synchronized".
            return new string[] { EnabledAttribute, SynchronizedAttribute };
        }

        protected internal override CtxTraceListener InitializeProvider(SettingGetter settingGetter, bool isListener)
        {
            if (settingGetter == null)
            {
                throw new ArgumentNullException(nameof(settingGetter));
            }

            // A null setting becomes "True". The comparison ignores case, so "true" or "TRUE" turn
            // locking on, and any other value, such as "yes", turns it off.
            m_isSynchronized = string.Equals(settingGetter(new SettingGetterContext { Provider = this }, SynchronizedAttribute) ?? bool.TrueString, bool.TrueString, StringComparison.OrdinalIgnoreCase);

            // The own setting is stored before the base initialization runs, and the method
            // returns this same instance.
            base.InitializeProvider(settingGetter, isListener);
            return this;
        }
    }
}
