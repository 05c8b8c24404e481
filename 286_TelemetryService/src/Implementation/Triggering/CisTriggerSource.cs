/*
 * Runs a background long-poll loop against the talkback service that starts telemetry uploads on
 * demand, unless talkback is disabled in Configuration. Each outer pass posts an upload-session
 * request, built from the role-supported header providers, to tbhs/ and reads the session id from
 * the reply. It then repeatedly GETs tbps/ with that id, and every poll that returns a response
 * starts a collection and upload through TelemetryCoordinator. Start creates the cancellation
 * source and task and narrows the header provider list; Stop cancels and waits on the task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Telemetry;
using Telemetry.Communication;
using Telemetry.HeaderGeneration;
using Telemetry.TokenStorage;

namespace TelemetryService.Implementation.Triggering
{
    [Export(typeof(IRunnable))]
    public sealed class CisTriggerSource : IRunnable
    {
        /// <summary>
        /// MEF fills this with every exported header provider. Start keeps only those whose
        /// GetIsRolePresent returns true, and CreateSessionContent asks each remaining one to fill
        /// the session header.
        /// </summary>
        [ImportMany(typeof(IHeaderProvider))]
        private IHeaderProvider[] _headerProviders;
        private CancellationTokenSource _cancellationSource;
        private Task _triggerTask;

        public void Start()
        {
            _cancellationSource = new CancellationTokenSource();
            var token = _cancellationSource.Token;
            // The worker receives the token rather than the source, so Stop can cancel it. Passing
            // the token to StartNew also keeps the task from running if it is cancelled before it
            // starts.
            _triggerTask = Task.Factory.StartNew(() => WorkerTask(token), token);

            // remove header providers that are not supported
            _headerProviders = _headerProviders.Where(p => p.GetIsRolePresent()).ToArray();
        }

        public void Stop()
        {
            _cancellationSource.Cancel();
            _triggerTask.Wait();
        }

        private async Task WorkerTask(CancellationToken token)
        {
            // Single upload case - exit now
            if (!Configuration.Current.IsTalkbackEnabled)
                return;

            // Any exception thrown in the session or polling loops ends up in the empty catch
            // below and ends the worker for good. This includes a non-success status raised by
            // EnsureSuccessStatusCode.
            try
            {
                while (!token.IsCancellationRequested)
                {
                    Dictionary<string, Object> upload = CreateSessionContent();
                    dynamic state = null;

                    using (HttpClient client = new HttpClient())
                    {
                        client.BaseAddress = new Uri(Configuration.Current.CisTalkbackUrl);
                        client.Timeout = Timeout.InfiniteTimeSpan;

                        // with CIPP all session upload is done by SSP. Hence they need to be promoted.
                        string s2 = await TokenStore.GetUploadTokenPromoteIfNecessaryAsync();

                        // Opening a session authenticates with the upload token under the scheme
                        // "BT"; the later polls use the session id under "push" instead.
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("BT", s2);

                        HttpResponseMessage response = await client.PostAsJsonAsync<Dictionary<string, object>>("tbhs/", upload);
                        response.EnsureSuccessStatusCode();

                        state = await response.ConvertJsonToDynamic();
                    }

                    // An id that is not a string becomes null through the as cast. That skips the
                    // polling loop and sends the outer loop back to open a new session.
                    string session = state.id as string;

                    // keep waiting for triggers
                    while (!String.IsNullOrEmpty(session))
                    {
                        // session is never reassigned inside this loop, so it keeps polling with
                        // the same id until an exception leaves it.
                        using (HttpClient client = new HttpClient())
                        {
                            client.BaseAddress = new Uri(Configuration.Current.CisTalkbackUrl);
                            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("push", session);

                            HttpResponseMessage response = null;

                            try
                            {
                                // With no client timeout, the long poll waits for as long as the
                                // server holds the request open.
                                client.Timeout = Timeout.InfiniteTimeSpan;
                                response = await client.GetAsync("tbps/");
                            }
                            catch (Exception ex) when (ex is TaskCanceledException) // Occurs when operation does not terminate before timeout
                            {
                                ServiceTracing.WriteEventLog(string.Format("The long poll ended at {0}", DateTime.Now), EventLogEntryType.Error, ServiceTracing.MessageIds.TaskCanceledException);
                                Console.WriteLine("The long poll ended at {0}", DateTime.Now);
                            }

                            // A null response means the poll was cancelled and logged above. No
                            // upload runs, and the same session is polled again.
                            if (response != null)
                            {
                                // if we did not timeout consider server as triggering an upload
                                await response.ConvertJsonToDynamic();

                                // Null is passed as the session, so OnTriggeredAsync leaves
                                // args.Session unset.
                                await OnTriggeredAsync(null);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // build the header to create a new upload session
        private Dictionary<string, object> CreateSessionContent()
        {
            var context = new PackageContext();

            // Configure header provider
            var h = new Header();
            // Providers run in array order, and each writes into the same Header using a shared
            // PackageContext.
            foreach (var p in _headerProviders)
            {
                p.PopulateHeader(h, context);
            }

            // The result has the shape { "availableUploads": [ { "type": CisProductKey, "fields":
            // populated Header } ] }. d1 is added to the list before it is filled, and the later
            // Adds still show because the list holds the reference.
            var h1 = new Dictionary<string, object>();
            var l1 = new List<Dictionary<string, object>>();
            var d1 = new Dictionary<string, object>();
            l1.Add(d1);
            h1.Add("availableUploads", l1);
            d1.Add("type", Configuration.Current.CisProductKey);
            d1.Add("fields", h);

            return h1;
        }

        private async Task OnTriggeredAsync(string session)
        {
            TriggerEventArgs args = new TriggerEventArgs();
            if (!String.IsNullOrEmpty(session))
            {
                args.Session = session;
            }

            // A fresh upload token is fetched for each trigger instead of reusing the one that
            // opened the session.
            args.UploadToken = await TokenStore.GetUploadTokenPromoteIfNecessaryAsync();

            TelemetryCoordinator worker = new TelemetryCoordinator();
            // DoWork is not awaited here; the next long poll starts once this call returns.
            worker.DoWork(args);

        }
    }
}
