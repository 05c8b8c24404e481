/*
 * Starts scheduled uploads from a background polling loop. After a 10-second pause the worker sets
 * the next upload time. Then, every 5 seconds, it asks UploadManager whether an upload is due. If
 * one is due and a stored upload or grant token exists, it runs collection and upload
 * synchronously through TelemetryCoordinator. Failures are logged, and the upload is marked
 * completed either way. Start and Stop share the cancellation source and task.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Telemetry;
using Telemetry.Communication;
using Telemetry.HeaderGeneration;
using TelemetryService.Implementation.UploadScheduler;
using Telemetry.TokenStorage;

namespace TelemetryService.Implementation.Triggering
{
    [Export(typeof(IRunnable))]
    public sealed class ScheduledTriggerSource : IRunnable
    {
        private CancellationTokenSource _cancellationSource;
        private Task _triggerTask;

        public void Start()
        {
            _cancellationSource = new CancellationTokenSource();
            var token = _cancellationSource.Token;
            // Passing the token to StartNew keeps the worker from starting if Stop cancels first.
            _triggerTask = Task.Factory.StartNew(() => WorkerTask(token), token);
        }

        public void Stop()
        {
            try
            {
                _cancellationSource.Cancel();
                _triggerTask.Wait();
            }
            catch(TaskCanceledException)
            {
                // ignore if task is already cancelled.
            }
        }

        private async Task WorkerTask(CancellationToken token)
        {
            // Cancelling during either delay makes Task.Delay throw TaskCanceledException out of
            // the worker.
            await Task.Delay(TimeSpan.FromSeconds(10), token);

            UploadManager.SetNextUploadTime();

            while (!token.IsCancellationRequested)
            {
                await Task.Delay(TimeSpan.FromSeconds(5), token);

                if (!token.IsCancellationRequested)
                {
                    if (UploadManager.IsTimeToUpload)
                    {
                        // An upload is attempted only when a stored upload token or upload grant
                        // token exists. Otherwise UploadCompleted is not called, and the due state
                        // is checked again 5 seconds later.
                        if( TokenStore.UploadTokenExists || TokenStore.UploadGrantTokenExists )
                        {
                            try
                            {
                                OnTriggered();
                            }
                            catch (Exception ex)
                            {
                                ServiceTracing.WriteEventLog($"Collection and upload for callhome failed reason = {ex.Message}", EventLogEntryType.Error, ServiceTracing.MessageIds.Exception);
                                CeipConfiguration.DebugWrite($"Collection and upload for callhome failed reason = {ex.Message}");
                            }
                            // This runs after the catch, so the upload is marked completed whether
                            // OnTriggered succeeded or threw.
                            UploadManager.UploadCompleted();
                            ServiceTracing.WriteEventLog("Upload requested via Scheduled.", System.Diagnostics.EventLogEntryType.Information, ServiceTracing.MessageIds.UploadTrigger);
                        }
                    }
                }
            }

            UploadManager.CloseUploadMonitor();
        }

        private void OnTriggered()
        {
            // Settings are read from Configuration.Current at each trigger, so a new Current value
            // is picked up by the next scheduled upload.
            var args = new TriggerEventArgs
            {
                UploadToken = TokenStore.UploadToken,
                Reason = UploadReasonEnum.Scheduled,
                AppendHeaders = Configuration.Current.AppendHeaders,
                Streaming = Configuration.Current.IsStreamingEnabled,
                Collect = Configuration.Current.DefaultCollect,
                ParallelCollection = Configuration.Current.IsParallelCollectionEnabled,
            };

            TelemetryCoordinator worker = new TelemetryCoordinator();
            worker.DoWork(args);
        }
    }
}
