/*
 * Lets local processes request uploads by writing to the registry. A background task opens a fixed
 * key under HKEY_LOCAL_MACHINE and registers for value changes on it and its subtree. After each
 * registration it scans every subkey for a nonzero Go value. For each one found, Go is deleted and
 * an upload is started with that subkey's TargetFile and UserToken values. Start launches the task
 * once and Stop cancels it through the shared cancellation token; any error inside the loop is
 * logged and ends monitoring.
 */
using Telemetry;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace TelemetryService.Implementation.Triggering
{
    [Export(typeof(IRunnable))]
    internal class RegistryWatcherTriggerSource : IRunnable
    {
        /// <summary>
        /// The path is relative to HKEY_LOCAL_MACHINE, and each subkey under it is scanned
        /// separately for a Go value.
        /// </summary>
        private readonly string _registryKey = @"Software\Obrotro\Telemetry\Trigger";

        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        private Task _backgroundTask;

        /// <summary>
        /// The bit values match the Win32 REG_NOTIFY_CHANGE flags and can be OR-ed together; the
        /// watcher passes only Value.
        /// </summary>
        [Flags]
        public enum RegistryChangeNotifyFilter
        {
            Key = 1,
            Attribute = 2,
            Value = 4,
            Security = 8,
        }

        /// <summary>
        /// Returns zero on success and a Win32 error code otherwise. With fAsynchronous true it
        /// returns at once and sets hEvent when a later change occurs.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern Int32 RegNotifyChangeKeyValue(IntPtr hKey, Boolean bWatchSubtree, RegistryChangeNotifyFilter dwNotifyFilter, IntPtr hEvent, Boolean fAsynchronous);

        private void OnTriggered(RegistryKey key)
        {
            // as string yields null when a value is missing or is not a string, so TargetFile and
            // UserToken may both be null.
            TriggerEventArgs args = new TriggerEventArgs
            {
                TargetFile = key.GetValue("TargetFile") as string,
                UserToken = key.GetValue("UserToken") as string,
            };
            ServiceTracing.WriteEventLog("Upload requested via Registry.", System.Diagnostics.EventLogEntryType.Information, ServiceTracing.MessageIds.UploadTrigger);
            TelemetryCoordinator worker = new TelemetryCoordinator();
            // This runs on the monitoring thread, so scanning of the remaining subkeys resumes
            // only once DoWork returns.
            worker.DoWork(args);
        }

        /// <summary>
        /// monitor registry key for changes
        /// </summary>
        private void MonitorRegistryChangeThreadBody(CancellationToken token)
        {
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
            using (var subKey = key.OpenSubKey(this._registryKey))
            {
                if (null == subKey)
                {
                    // This is thrown before the try block, so a missing key is not logged below;
                    // it faults the background task instead.
                    throw new InvalidOperationException();
                }

                try
                {
                    AutoResetEvent signal = new AutoResetEvent(false);

                    while (!token.IsCancellationRequested)
                    {
                        // the system will signal when registry entry changes
                        Int32 result = RegistryWatcherTriggerSource.RegNotifyChangeKeyValue(subKey.Handle.DangerousGetHandle(), true, RegistryChangeNotifyFilter.Value, signal.SafeWaitHandle.DangerousGetHandle(), true);

                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        // A nonzero result becomes a Win32Exception, which the catch below logs
                        // and which stops monitoring.
                        if (result != 0)
                        {
                            throw new Win32Exception(result);
                        }
                        // Blocks this thread for half a second between registration and the scan,
                        // so each pass takes at least that long.
                        Task.Delay(TimeSpan.FromSeconds(0.5)).Wait();
                        foreach (string name in subKey.GetSubKeyNames())
                        {
                            using (RegistryKey sessionKey = subKey.OpenSubKey(name, true))
                            {
                                object go = sessionKey.GetValue("Go");
                                // The (int) cast requires a DWORD value. Any other type throws
                                // InvalidCastException, which the outer catch logs and which stops
                                // monitoring.
                                if (null != go && (int)go != 0)
                                {
                                    // Go is deleted before the upload starts, so each request is
                                    // acted on once and later scans skip this subkey until Go is
                                    // set again.
                                    sessionKey.DeleteValue("Go");
                                    OnTriggered(sessionKey);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceTracing.WriteEventLog(ex.Message, System.Diagnostics.EventLogEntryType.Error, ServiceTracing.MessageIds.Exception);
                    Console.WriteLine("RegNotifyChangeKeyValue failed {0}", ex);
                }
            }
        }

        public void Start()
        {
            // Prevent multiple starts
            if (null != _backgroundTask)
            {
                throw new InvalidOperationException("already started");
            }

            // fire-and-forget a task, the task function will register callback for key changes and trigger an upload
            this._backgroundTask = Task.Factory.StartNew(() => MonitorRegistryChangeThreadBody(this._cancellationTokenSource.Token));
        }

        public void Stop()
        {
            // Stop only signals cancellation and clears the task reference without waiting. The
            // thread notices the token at its next loop check.
            this._cancellationTokenSource.Cancel();
            this._backgroundTask = null;
        }
    }
}
