/*
 * Pauses a process until a debugger attaches, under control of values under HKEY_LOCAL_MACHINE at
 * RegBasePath\SubkeyName, then breaks into the debugger. The wait polls the registry on every
 * pass, so changing the values while waiting cancels it or shortens it. The console wrapper
 * switches the tracing provider factory to the console provider and adds a console listener for
 * the duration of the wait. Afterwards it puts both back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Win32;
using TracingCrutch = Obrotro.Diagnostics.Tracing;

namespace Obrotro.Diagnostics
{
    /// <summary>
    /// DebuggerNonUserCode makes debuggers treat these methods as non-user code, so stepping passes
    /// over them.
    /// </summary>
    [DebuggerNonUserCode]
    public static class DebuggerSupport
    {
        public static class Constants
        {
            public const string ObrotroDiagnosticsKey = @"SOFTWARE\Obrotro\Diagnostics";
            public const string WaitForDebuggerOnStartupEnabled = "WaitForDebuggerOnStartupEnabled";
            public const string WaitForDebuggerTimeoutSeconds = "WaitForDebuggerTimeoutSeconds";
            public const string WaitForDebuggerIntervalMillieconds = "WaitForDebuggerIntervalMillieconds";

            public const int DefaultWaitForDebuggerTimeoutSeconds = 60;
            public const int DefaultWaitForDebuggerIntervalMillieconds = 500;
        }

        //
        // Allows Registry Root Key change
        //

        public static bool IsDevEnv
        {
            get
            {
                return Process.GetCurrentProcess().ProcessName.Equals("devenv", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE; setting null restores the default.
        /// </summary>
        private static string s_regBasePath = Constants.ObrotroDiagnosticsKey;

        public static string RegBasePath
        {
            get { return s_regBasePath; }
            set
            {
                s_regBasePath = value ?? Constants.ObrotroDiagnosticsKey;
            }
        }

        //
        // Allows SubkeyName to be overridden
        //

        private static string s_subkeyName;

        public static string SubkeyName
        {
            get
            {
                // Computed once from the entry assembly's module file name, so MyService.exe gives
                // MyService; an assigned value takes precedence.
                if (null == s_subkeyName)
                {
                    s_subkeyName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().ManifestModule.ScopeName);
                }
                return s_subkeyName;
            }
            set { s_subkeyName = value; }
        }

        //
        // Console Process wrapper
        //

        public static void ConsoleWaitForDebuggerAttached()
        {
            ConsoleWaitForDebuggerAttached(false);
        }

        public static void ConsoleWaitForDebuggerAttached(bool force)
        {
            ConsoleWaitForDebuggerAttached(force, false);
        }

        /// <summary>
        /// The previous provider type is restored in finally, even if the wait throws.
        /// </summary>
        public static void ConsoleWaitForDebuggerAttached(bool force, bool keepListener)
        {
            int listenerIndex = -1;

            //
            // Hint the tracing provider factory to default to a console provider
            //

            string prevProviderType = TracingCrutch.TraceProviderFactory.ProviderType;

            try
            {
                TracingCrutch.TraceProviderFactory.ProviderType = typeof(TracingCrutch.ConsoleProvider).Name;
                listenerIndex = AddConsoleListener();
                // An index of -1 makes RestoreConsoleListener remove nothing, so the added
                // listener stays.
                if (keepListener) listenerIndex = -1;

                //
                // Wait for debugger attached
                //

                WaitForDebuggerAttached(force);
            }
            finally
            {
                RestoreConsoleListener(listenerIndex);

                //
                // Restore the tracing provider factory setting
                //

                TracingCrutch.TraceProviderFactory.ProviderType = prevProviderType;
            }
        }

        //
        // New Diagnostics Wrapper for waiting on debugger
        //

        public static void WaitForDebuggerAttached()
        {
            WaitForDebuggerAttached(false);
        }

        /// <summary>
        /// force waits even without a registry key, using defaults of 60 seconds and 500 ms, and
        /// allows Escape to cancel; the break happens only when the loop ends with a debugger
        /// attached.
        /// </summary>
        public static void WaitForDebuggerAttached(bool force)
        {
            if (Debugger.IsAttached) return;
            try
            {
                string regkey = Path.Combine(s_regBasePath, SubkeyName);
                using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(regkey, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    // Without the key and without force, waiting is off.
                    if (null == subKey && !force) return;

                    bool enabled = force || (0 != LoadInteger(subKey, Constants.WaitForDebuggerOnStartupEnabled, 0));
                    int timeout = LoadInteger(subKey, Constants.WaitForDebuggerTimeoutSeconds, Constants.DefaultWaitForDebuggerTimeoutSeconds);
                    int interval = LoadInteger(subKey, Constants.WaitForDebuggerIntervalMillieconds, Constants.DefaultWaitForDebuggerIntervalMillieconds);

                    if (!enabled) return;
                    if (timeout <= 0) return;

                    Trace.TraceInformation(String.Format("Waiting for debugger to attach before starting the Service (will timeout in {0} seconds)", timeout));

                    DateTime start = DateTime.UtcNow;
                    // The loop sleeps before each check, so at least one interval passes; with a
                    // 60-second timeout and a 500 ms interval it polls about 120 times.
                    do
                    {
                        Thread.Sleep(interval);
                        if ((DateTime.UtcNow - start).TotalSeconds >= timeout)
                        {
                            Trace.TraceWarning("Waiting for debugger to attach before starting the Service has timed out");
                            return;
                        }

                        // Rereading the values on each pass lets a registry change turn the wait
                        // off or shorten it while it is running.
                        enabled = force || (0 != LoadInteger(subKey, Constants.WaitForDebuggerOnStartupEnabled, 0));
                        if (!enabled)
                        {
                            Trace.TraceInformation("Waiting for debugger to attach before starting the Service is no longer enabled");
                            return;
                        }

                        timeout = LoadInteger(subKey, Constants.WaitForDebuggerTimeoutSeconds, Constants.DefaultWaitForDebuggerTimeoutSeconds);
                        if (timeout <= 0)
                        {
                            Trace.TraceInformation("Waiting for debugger to attach before starting the Service is no longer enabled");
                            return;
                        }

                        try
                        {
                            // The keyboard is read only when forced, so a console-less service is
                            // never polled.
                            if (force)
                            {
                                if (Console.KeyAvailable)
                                {
                                    var key = Console.ReadKey(true);

                                    if (key.Key == ConsoleKey.Escape)
                                    {
                                        Trace.TraceInformation("Waiting for debugger to attach was cancelled by [Escape] keystroke");
                                        return;
                                    }
                                }
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            // Thrown when there's no console to read from
                        }

                    } while (!Debugger.IsAttached);
                }

                // Any exception in the wait returns silently, so the process continues without
                // breaking.
                Trace.TraceInformation("Debugger has been attached");
            }
            catch
            {
                return;
            }

            // Enter debugger
            Debugger.Break();
        }

        /// <summary>
        /// Returns the new listener's index, or -1 if a console provider is already registered, so
        /// its caller will not remove a listener it did not add.
        /// </summary>
        public static int AddConsoleListener()
        {
            if (FindTraceListenerByType(typeof (TracingCrutch.ConsoleProvider)) == -1)
            {
                return Trace.Listeners.Add(TracingCrutch.ConsoleProvider.Create("DebuggerSupport"));
            }

            return -1;
        }

        /// <summary>
        /// Out-of-range indexes, including -1, are ignored and reported as false.
        /// </summary>
        public static bool RestoreConsoleListener(int traceListenerIndex)
        {
            if (traceListenerIndex >= 0 && traceListenerIndex < Trace.Listeners.Count)
            {
                Trace.Listeners.RemoveAt(traceListenerIndex);
                return true;
            }

            return false;
        }

        #region Internal utility methods (copied here to assist in removing dependency)

        /// <summary>
        /// A null key always yields the default.
        /// </summary>
        private static int LoadInteger(RegistryKey regKey, string valueName, int defaultValue)
        {
            if (null == regKey) return defaultValue;

            var value = regKey.GetValue(valueName);
            if (value == null)
            {
                // A missing value is written back with its default so it appears in the registry
                // for later editing.
                regKey.SetValue(valueName, defaultValue);
            }

            // Non-integer data, such as a string value, also yields the default.
            if (!(value is int)) return defaultValue;

            return (int)value;
        }

        /// <summary>
        /// Matches the exact type, not subclasses, and returns the first index found, or -1.
        /// </summary>
        private static int FindTraceListenerByType(Type traceListenerType)
        {
            for (var i = 0; i < Trace.Listeners.Count; ++i)
            {
                var tl = Trace.Listeners[i];
                if (tl.GetType() == traceListenerType) return i;
            }

            return -1;
        }

        #endregion
    }
}
