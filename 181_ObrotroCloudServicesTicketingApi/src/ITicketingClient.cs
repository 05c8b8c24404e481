using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Ticketing.Api
{
    /// <summary>
    ///     The Ticketing service client interface.
    /// </summary>
    public interface ITicketingClient : IDisposable
    {
        /// <summary>
        ///     Pings the Ticketing service, verifying the request was properly authenticated.<para/>
        ///     Scope(s) required: ticketing_service where customer == requesting customer
        /// </summary>
        Task<Boolean> PingAsync();

        /// <summary>
        ///     Pings the Ticketing service, verifying the request was properly authenticated for a specified customer.<para/>
        ///     Scope(s) required: ticketing_service where customer == requested customer
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        Task<Boolean> PingAsync(String customerName);

        /// <summary>
        ///     Generates a new random user ticket. Returns the result of that creation.<para/>    
        ///     Scope(s) required: ticketing_service where customer == requesting customer and customer token read and write scopes
        /// </summary>
        /// <param name="model">An <see cref="AddTicketModel"/> describing the ticket.</param>
        Task<AddTicketResultModel> AddTicketAsync(AddTicketModel model);

        /// <summary>
        ///     Generates a new random user ticket. Returns the result of that creation.<para/>    
        ///     Scope(s) required: ticketing_service where customer == requested customer and customer token read and write scopes
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="model">An <see cref="AddTicketModel"/> describing the ticket.</param>
        Task<AddTicketResultModel> AddTicketAsync(String customerName, AddTicketModel model);

        /// <summary>
        ///     Generates a new random user ticket. Returns the result of that creation.<para/> 
        ///     Scope(s) required: ticketing_service where customer == requesting customer and customer token read and write scopes
        /// </summary>
        /// <param name="model">An <see cref="AddTicketModel"/> describing the ticket.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<AddTicketResultModel> AddTicketAsync(AddTicketModel model, CancellationToken cancellationToken);

        /// <summary>
        ///     Generates a new random user ticket. Returns the result of that creation.<para/>    
        ///     Scope(s) required: ticketing_service where customer == requested customer and customer token read and write scopes
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="model">An <see cref="AddTicketModel"/> describing the ticket.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<AddTicketResultModel> AddTicketAsync(String customerName, AddTicketModel model, CancellationToken cancellationToken);

        /// <summary>
        ///     Gets the indicated ticket.<para/>
        ///     Scope(s) required: ticketing_service where customer == requesting customer and customer token read and write scopes
        /// </summary>
        /// <param name="id">The ticket to retrieve.</param>
        Task<GetTicketResultModel> GetTicketAsync(String id);

        /// <summary>
        ///     Gets the indicated ticket.<para/>
        ///     Scope(s) required: ticketing_service where customer == requested customer and customer token read and write scopes
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to retrieve.</param>
        Task<GetTicketResultModel> GetTicketAsync(String customerName, String id);

        /// <summary>
        ///     Gets the indicated ticket.<para/>
        ///     Scope(s) required: ticketing_service where customer == requesting customer and customer token read and write scopes
        /// </summary>
        /// <param name="id">The ticket to retrieve.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<GetTicketResultModel> GetTicketAsync(String id, CancellationToken cancellationToken);
        
        /// <summary>
        ///     Gets the indicated ticket.<para/>
        ///     Scope(s) required: ticketing_service where customer == requested customer and customer token read and write scopes
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to retrieve.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<GetTicketResultModel> GetTicketAsync(String customerName, String id, CancellationToken cancellationToken);

        /// <summary>
        ///     Refresh the indicated ticket to extend its lifetime.<para/>
        ///     Scope(s) required: ticketing_service where customer == requesting customer and customer token read and write scopes
        /// </summary>
        /// <param name="id">The ticket to refresh.</param>
        Task<RefreshTicketResultModel> RefreshTicketAsync(String id);

        /// <summary>
        ///     Refresh the indicated ticket to extend its lifetime.<para/>
        ///     Scope(s) required: ticketing_service where customer == requested customer and customer token read and write scopes
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to refresh.</param>
        Task<RefreshTicketResultModel> RefreshTicketAsync(String customerName, String id);

        /// <summary>
        ///     Refresh the indicated ticket to extend its lifetime.<para/>
        ///     Scope(s) required: ticketing_service where customer == requesting customer and customer token read and write scopes
        /// </summary>
        /// <param name="id">The ticket to refresh.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<RefreshTicketResultModel> RefreshTicketAsync(String id, CancellationToken cancellationToken);

        /// <summary>
        ///     Refresh the indicated ticket to extend its lifetime.<para/>
        ///     Scope(s) required: ticketing_service where customer == requested customer and customer token read and write scopes
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to refresh.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task<RefreshTicketResultModel> RefreshTicketAsync(String customerName, String id, CancellationToken cancellationToken);

        /// <summary>
        ///     Removes the indicated ticket.<para/>
        ///     Scope(s) required: ticketing_service where customer == requesting customer and customer token read and write scopes
        /// </summary>
        /// <param name="id">The ticket to remove.</param>
        Task RemoveTicketAsync(String id);

        /// <summary>
        ///     Removes the indicated ticket.<para/>
        ///     Scope(s) required: ticketing_service where customer == requested customer and customer token read and write scopes
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to remove.</param>
        Task RemoveTicketAsync(String customerName, String id);

        /// <summary>
        ///     Removes the indicated ticket.<para/>
        ///     Scope(s) required: ticketing_service where customer == requesting customer and customer token read and write scopes
        /// </summary>
        /// <param name="id">The ticket to remove.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task RemoveTicketAsync(String id, CancellationToken cancellationToken);

        /// <summary>
        ///     Removes the indicated ticket.<para/>
        ///     Scope(s) required: ticketing_service where customer == requested customer and customer token read and write scopes
        /// </summary>
        /// <param name="customerName">The customer to check.</param>
        /// <param name="id">The ticket to remove.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task RemoveTicketAsync(String customerName, String id, CancellationToken cancellationToken);
    }
}
