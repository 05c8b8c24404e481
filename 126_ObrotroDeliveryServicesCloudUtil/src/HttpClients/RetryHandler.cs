/*
 * Message handler that resends a request when the failure's inner exception is a WebException with
 * a status in a fixed set of transient network errors, up to _maxTries attempts in total; other
 * failures, and the last failed attempt, are rethrown as they are.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients
{
    internal class RetryHandler : DelegatingHandler
    {
        /// <summary>
        /// Total attempts, including the first send, not extra retries.
        /// </summary>
        private readonly int _maxTries;

        /// <summary>
        /// Built once per process and shared by every instance.
        /// </summary>
        private static readonly HashSet<WebExceptionStatus> RetryWebExceptionStatus = GetRetryWebExceptionStatus();

        public RetryHandler(HttpMessageHandler innerHandler, int maxTries = 2)
            : base(innerHandler)
        {
            _maxTries = maxTries;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // With _maxTries 2: attempt 0 fails with ConnectFailure, which is in the set, so the
            // loop continues; if attempt 1 also fails, i equals _maxTries - 1 and the exception is
            // rethrown.
            for (int i = 0; i < _maxTries; i++)
            {
                try
                {
                    // The same request instance is sent again on every attempt.
                    return await base.SendAsync(request, cancellationToken);
                }
                catch (Exception ex)
                {
                    // Only the immediate inner exception is checked; a failure with no
                    // WebException inside is rethrown at once.
                    var webException = ex.InnerException as WebException;

                    if (webException != null && i != _maxTries - 1)
                    {
                        if (RetryWebExceptionStatus.Contains(webException.Status))
                        {
                            continue;
                        }
                    }
                    throw;
                }
            }

            // Reached only when _maxTries is zero or less; the request is then never sent and null
            // is returned.
            return null;
        }

        private static HashSet<WebExceptionStatus> GetRetryWebExceptionStatus()
        {
            return new HashSet<WebExceptionStatus>
            {
                WebExceptionStatus.ConnectFailure,
                WebExceptionStatus.ConnectionClosed,
                WebExceptionStatus.KeepAliveFailure,
                WebExceptionStatus.NameResolutionFailure,
                WebExceptionStatus.PipelineFailure,
                WebExceptionStatus.ProxyNameResolutionFailure,
                WebExceptionStatus.ReceiveFailure,
                WebExceptionStatus.RequestCanceled,
                WebExceptionStatus.SendFailure,
                WebExceptionStatus.Timeout,
                WebExceptionStatus.UnknownError,
            };
        }
    }
}
