using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.Ticketing.Api.Properties;

namespace Obrotro.CloudServices.Ticketing.Api
{
    /// <summary>
    /// The suppression applies to the whole class. Disposal comes from ServiceClient, which also
    /// decides whether the handler is disposed, following disposeHandler.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "False positive.  IDisposable is inherited via ServiceClient.")]
    public sealed class TicketingClient : ServiceClient, ITicketingClient, IDisposable
    {
        /// <summary>
        /// This is a relative path. GetCustomerUri may prefix it with a customer name, and it is
        /// resolved against the service URI given at construction.
        /// </summary>
        private const string BaseUri = "tickets";

        /// <summary>
        ///     Constructs an instance of <see cref="TicketingClient" />.
        /// </summary>
        /// <param name="serviceUri">The location of the Ticketing service.</param>
        /// <param name="handler">An optional HTTP client handler which is used to process HTTP response messages.</param>
        /// <param name="disposeHandler">An optional value indicating whether the handler should be disposed together with this client.</param>
        public TicketingClient(Uri serviceUri, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, handler, disposeHandler)
        {
            // The base constructor runs before this check, so base receives the value first. This
            // line only ensures that a null URI cannot yield a usable client.
            ThrowIfNull(serviceUri, "serviceUri");
        }

        /// <summary>
        ///     Constructs an instance of <see cref="TicketingClient" />.
        /// </summary>
        /// <param name="serviceUri">The location of the Ticketing service.</param>
        /// <param name="parameters">The service key parameters (e.g. <see cref="AccessTokenServiceKeyParameters"/> or <see cref="CertificateServiceKeyParameters"/>).</param>
        /// <param name="handler">An optional HTTP client handler which is used to process HTTP response messages.</param>
        /// <param name="disposeHandler">An optional value indicating whether the handler should be disposed together with this client.</param>
        public TicketingClient(Uri serviceUri, ServiceKeyParameters parameters, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, parameters, handler, disposeHandler)
        {
            ThrowIfNull(serviceUri, "serviceUri");
        }

        /// <summary>
        ///     Constructs an instance of <see cref="TicketingClient" />.
        /// </summary>
        /// <param name="serviceUri">The location of the Ticketing service.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="handler">An optional HTTP client handler which is used to process HTTP response messages.</param>
        /// <param name="disposeHandler">An optional value indicating whether the handler should be disposed together with this client.</param>
        public TicketingClient(Uri serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, settings, handler, disposeHandler)
        {
            ThrowIfNull(serviceUri, "serviceUri");
        }

        /// <summary>
        ///     Constructs an instance of <see cref="TicketingClient" />.
        /// </summary>
        /// <param name="serviceUri">The location of the Ticketing service.</param>
        /// <param name="handler">An optional HTTP client handler which is used to process HTTP response messages.</param>
        /// <param name="disposeHandler">An optional value indicating whether the handler should be disposed together with this client.</param>
        public TicketingClient(String serviceUri, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, handler, disposeHandler)
        {
            // The string overloads also reject an empty string, which the Uri overloads cannot
            // receive.
            ThrowIfNullOrEmpty(serviceUri, "serviceUri");
        }

        /// <summary>
        ///     Constructs an instance of <see cref="TicketingClient" />.
        /// </summary>
        /// <param name="serviceUri">The location of the Ticketing service.</param>
        /// <param name="parameters">The service key parameters (e.g. <see cref="AccessTokenServiceKeyParameters"/> or <see cref="CertificateServiceKeyParameters"/>).</param>
        /// <param name="handler">An optional HTTP client handler which is used to process HTTP response messages.</param>
        /// <param name="disposeHandler">An optional value indicating whether the handler should be disposed together with this client.</param>
        public TicketingClient(String serviceUri, ServiceKeyParameters parameters, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, parameters, handler, disposeHandler)
        {
            ThrowIfNullOrEmpty(serviceUri, "serviceUri");
        }

        /// <summary>
        ///     Constructs an instance of <see cref="TicketingClient" />.
        /// </summary>
        /// <param name="serviceUri">The location of the Ticketing service.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="handler">An optional HTTP client handler which is used to process HTTP response messages.</param>
        /// <param name="disposeHandler">An optional value indicating whether the handler should be disposed together with this client.</param>
        public TicketingClient(String serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, settings, handler, disposeHandler)
        {
            ThrowIfNullOrEmpty(serviceUri, "serviceUri");
        }

        /// <summary>
        ///     Pings the Ticketing service, verifying the request was properly authenticated.<para/>
        ///     Scope(s) required: ticketing_service where customer == requesting customer
        /// </summary>
        public Task<Boolean> PingAsync()
        {
            // Passing null as the customer targets the caller's own customer, using the path
            // "ping" with no customer prefix.
            return PingCoreAsync(null, CancellationToken.None);
        }

        /// <summary>
        /// Pings the Ticketing service, verifying the request was properly authenticated for a specified customer.<para/>
        ///     Scope(s) required: ticketing_service where customer == requested customer
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        public Task<Boolean> PingAsync(String customerName)
        {
            // An empty name is rejected because only null stands for the requesting customer. An
            // empty name would otherwise build the path "/ping".
            ThrowIfNullOrEmpty(customerName, "customerName");
            return PingCoreAsync(customerName, CancellationToken.None);
        }

        /// <summary>
        ///     Pings the Ticketing service, verifying the request was properly authenticated.<para/>
        ///     Scope(s) required: ticketing_service where customer == requesting customer
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<Boolean> PingAsync(CancellationToken cancellationToken)
        {
            // This async wrapper adds nothing but the await. ConfigureAwait(false) keeps the
            // continuation off the caller's synchronization context.
            return await PingCoreAsync(null, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        ///     Pings the Ticketing service, verifying the request was properly authenticated for a specified customer.<para/>
        ///     Scope(s) required: ticketing_service where customer == requested customer
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<Boolean> PingAsync(String customerName, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(customerName, "customerName");
            return await PingCoreAsync(customerName, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        ///     Adds a new random user ticket. Returns the result of that addition.<para/>
        ///     Scope(s) required: ticketing_service where customer == requesting customer and customer token read and write scopes
        /// </summary>
        /// <param name="model">An <see cref="AddTicketModel"/> describing the ticket.</param>
        public Task<AddTicketResultModel> AddTicketAsync(AddTicketModel model)
        {
            // With a null customer, the ticket is added under the requesting customer.
            return AddTicketCoreAsync(null, model, CancellationToken.None);
        }

        /// <summary>
        ///     Adds a new random user ticket. Returns the result of that addition.<para/>
        ///     Scope(s) required: ticketing_service where customer == requested customer and customer token read and write scopes
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="model">An <see cref="AddTicketModel"/> describing the ticket.</param>
        public Task<AddTicketResultModel> AddTicketAsync(String customerName, AddTicketModel model)
        {
            // The empty-name check happens in the caller's thread, before any task exists, so the
            // exception is thrown directly rather than through the task.
            ThrowIfNullOrEmpty(customerName, "customerName");
            return AddTicketCoreAsync(customerName, model, CancellationToken.None);
        }

        /// <summary>
        ///     Adds a new random user ticket. Returns the result of that addition.
        /// </summary>
        /// <param name="model">An <see cref="AddTicketModel"/> describing the ticket.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<AddTicketResultModel> AddTicketAsync(AddTicketModel model, CancellationToken cancellationToken)
        {
            return await AddTicketCoreAsync(null, model, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        ///     Adds a new random user ticket. Returns the result of that addition.
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="model">An <see cref="AddTicketModel"/> describing the ticket.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<AddTicketResultModel> AddTicketAsync(String customerName, AddTicketModel model, CancellationToken cancellationToken)
        {
            // Here the check is inside an async method, so an empty name surfaces as a faulted
            // task and is not thrown synchronously.
            ThrowIfNullOrEmpty(customerName, "customerName");
            return await AddTicketCoreAsync(customerName, model, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the indicated ticket.
        /// </summary>
        /// <param name="id">The ticket to retrieve.</param>
        public Task<GetTicketResultModel> GetTicketAsync(String id)
        {
            return GetTicketCoreAsync(null, id, CancellationToken.None);
        }

        /// <summary>
        /// Gets the indicated ticket.
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to retrieve.</param>
        public Task<GetTicketResultModel> GetTicketAsync(String customerName, String id)
        {
            ThrowIfNullOrEmpty(customerName, "customerName");
            return GetTicketCoreAsync(customerName, id, CancellationToken.None);
        }

        /// <summary>
        ///     Gets the indicated ticket.
        /// </summary>
        /// <param name="id">The ticket to retrieve.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<GetTicketResultModel> GetTicketAsync(String id, CancellationToken cancellationToken)
        {
            return await GetTicketCoreAsync(null, id, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        ///     Gets the indicated ticket.
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to retrieve.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<GetTicketResultModel> GetTicketAsync(String customerName, String id, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(customerName, "customerName");
            return await GetTicketCoreAsync(customerName, id, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        ///     Refresh the indicated ticket to extend its lifetime.
        /// </summary>
        /// <param name="id">The ticket to refresh.</param>
        public Task<RefreshTicketResultModel> RefreshTicketAsync(String id)
        {
            return RefreshTicketCoreAsync(null, id, CancellationToken.None);
        }

        /// <summary>
        ///     Refresh the indicated ticket to extend its lifetime.
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to refresh.</param>
        public Task<RefreshTicketResultModel> RefreshTicketAsync(String customerName, String id)
        {
            ThrowIfNullOrEmpty(customerName, "customerName");
            return RefreshTicketCoreAsync(customerName, id, CancellationToken.None);
        }

        /// <summary>
        ///     Refresh the indicated ticket to extend its lifetime.
        /// </summary>
        /// <param name="id">The ticket to refresh.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<RefreshTicketResultModel> RefreshTicketAsync(String id, CancellationToken cancellationToken)
        {
            return await RefreshTicketCoreAsync(null,id, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        ///     Refresh the indicated ticket to extend its lifetime.
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to refresh.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<RefreshTicketResultModel> RefreshTicketAsync(String customerName, String id, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(customerName, "customerName");
            return await RefreshTicketCoreAsync(customerName, id, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the indicated ticket.
        /// </summary>
        /// <param name="id">The ticket to remove.</param>
        public Task RemoveTicketAsync(String id)
        {
            return RemoveTicketCoreAsync(null, id, CancellationToken.None);
        }

        /// <summary>
        /// Removes the indicated ticket.
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to remove.</param>
        public Task RemoveTicketAsync(String customerName, String id)
        {
            ThrowIfNullOrEmpty(customerName, "customerName");
            return RemoveTicketCoreAsync(customerName, id, CancellationToken.None);
        }

        /// <summary>
        ///     Removes the indicated ticket.
        /// </summary>
        /// <param name="id">The ticket to remove.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task RemoveTicketAsync(String id, CancellationToken cancellationToken)
        {
            // A remove call completes with no value. Success is signalled only by the absence of a
            // TicketingException.
            await RemoveTicketCoreAsync(null, id, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        ///     Removes the indicated ticket.
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to remove.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task RemoveTicketAsync(String customerName, String id, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(customerName, "customerName");
            // The customer name is validated before the core call, and the id is validated inside
            // it. An empty customer name is therefore reported before an empty id.
            await RemoveTicketCoreAsync(customerName, id, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        ///     Removes the indicated ticket.
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to remove.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        private async Task RemoveTicketCoreAsync(String customerName, String id, CancellationToken cancellationToken)
        {
            // The id is checked here rather than in the public overloads, so all four remove
            // overloads share one null-or-empty rule.
            ThrowIfNullOrEmpty(id, "id");
            // The id travels as a query pair, not in the path, and is URL-encoded first. For
            // example, "a b/c" is sent as "a+b%2Fc", so reserved characters cannot change the
            // route.
            using (var response = await RawDeleteAsync(cancellationToken, GetCustomerUri(customerName, BaseUri), Pairing.Of("id", WebUtility.UrlEncode(id))).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    // The detail text is read inside the using block, while the response is still
                    // undisposed. After disposal its content could no longer be read.
                    var detail = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The server's reason phrase becomes the exception message, and the body text
                    // becomes Detail. No inner exception is attached, because the failure comes
                    // from the HTTP status and not from a thrown error.
                    throw new TicketingException(reason, detail, response.StatusCode, null);
                }
                // The body of a successful delete is read as a string and then discarded. This
                // method only reports success by completing without an exception.
                await ReadContentAsync<String>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        ///     Refresh the indicated ticket to extend its lifetime.
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to refresh.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        private async Task<RefreshTicketResultModel> RefreshTicketCoreAsync(String customerName, String id, CancellationToken cancellationToken)
        {
            // The id check sits in the core method, so every refresh overload rejects a null or
            // empty id the same way.
            ThrowIfNullOrEmpty(id, "id");
            // The refresh is a PUT with an empty JSON body. The ticket is chosen only by the
            // encoded id in the query, so the server reads nothing from the body.
            using(var response = await RawPutJsonAsync(cancellationToken, GetCustomerUri(customerName, BaseUri), String.Empty, Pairing.Of("id", WebUtility.UrlEncode(id))).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var detail = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new TicketingException(reason, detail, response.StatusCode, null);
                }
                // The refresh result is deserialized only after the status check, so a failure
                // body is never parsed as a RefreshTicketResultModel.
                return await ReadContentAsync<RefreshTicketResultModel>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gets the indicated ticket.
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to retrieve.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        private async Task<GetTicketResultModel> GetTicketCoreAsync(String customerName, String id, CancellationToken cancellationToken)
        {
            // The id check sits in the core method, so every get overload rejects a null or empty
            // id the same way.
            ThrowIfNullOrEmpty(id, "id");
            // A GET that selects the ticket by its encoded id in the query string, under the
            // customer's tickets path.
            using (var response = await RawGetAsync(cancellationToken, GetCustomerUri(customerName, BaseUri), Pairing.Of("id", WebUtility.UrlEncode(id))).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var detail = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new TicketingException(reason, detail, response.StatusCode, null);
                }
                // The ticket is deserialized only after the status check has passed.
                return await ReadContentAsync<GetTicketResultModel>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        ///     Generates a new random user ticket. Returns the result of that creation.
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="model">An <see cref="AddTicketModel"/> describing the ticket.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        private async Task<AddTicketResultModel> AddTicketCoreAsync(String customerName, AddTicketModel model, CancellationToken cancellationToken)
        {
            // All three checks run before any request is sent, so an invalid model fails locally
            // and never reaches the service.
            ThrowIfNull(model, "model");
            // The id must be present here, because for adding, the ticket id is part of the model
            // and not a query pair.
            ThrowIfNullOrEmpty(model.Id, "model.Id");
            // TicketType.None (no type set) is rejected on the client with the localized InvalidTicketType
            // message. Every other enum value is passed to the service unchecked.
            ThrowIfInvalid(model.Type == TicketType.None, "model.Type", Resources.InvalidTicketType);

            // The whole model is posted as the JSON body. Unlike get, refresh and remove, no id
            // query pair is added.
            using (var response = await RawPostJsonAsync(cancellationToken, GetCustomerUri(customerName, BaseUri), model).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    var detail = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    throw new TicketingException(reason, detail, response.StatusCode, null);
                }
                // The add result is read only after a success status.
                return await ReadContentAsync<AddTicketResultModel>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        ///    Pings the Ticketing service, verifying the request was properly authenticated.
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        private async Task<Boolean> PingCoreAsync(String customerName, CancellationToken cancellationToken)
        {
            using (var response = await RawGetAsync(cancellationToken, GetCustomerUri(customerName, "ping")).ConfigureAwait(false))
            {
                // Unlike the ticket calls, a failed ping never throws. Any non-success status,
                // including an authentication failure, is reported as false.
                if (!response.IsSuccessStatusCode) return false;
                // On success the body itself decides the result, so a 2xx response whose body
                // reads false still returns false.
                return await ReadContentAsync<Boolean>(response, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Base the specified URI with the customer name.
        /// </summary>
        /// <param name="customerName">Name of the customer.</param>
        /// <param name="baseUri">The base URI.</param>
        /// <returns>The combined URI.</returns>
        private String GetCustomerUri(String customerName, String baseUri)
        {
            // A null customer means the requesting customer, and the relative path is used as is.
            // The public customer overloads reject empty names, so only the null passed by the
            // customer-less overloads takes this branch.
            if (customerName == null) return baseUri;
            // The customer name is inserted without encoding. For example, customer "c1" with base
            // "tickets" gives "c1/tickets", and with "ping" gives "c1/ping". A name containing '/'
            // would add path segments.
            return String.Format("{0}/{1}", customerName, baseUri);
        }
    }
}
