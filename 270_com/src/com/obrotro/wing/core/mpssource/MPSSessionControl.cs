using System.Collections.Generic;
using com.obrotro.wing;
using System.Threading.Tasks;

namespace com.obrotro.wing.core.mpssource {
    /// <summary>
    /// Contract for ending sessions by ticket, in a blocking and an awaitable form for each of
    /// disconnect and log off. Only the signatures are fixed here: the shown code sets no rule for
    /// an empty or null ticket list, for partial failure across tickets, or for what a false result
    /// means beyond the operation not succeeding.
    /// </summary>
    public interface MPSSessionControl: Behavior {

        /// <summary>
        /// Disconnects all tickets.
        /// </summary>
        /// <param name="env">The environment.</param>
        /// <param name="tickets">Instance of list of tickets.</param>
        /// <returns>Instance of bool.</returns>
        bool DisconnectSessions(Context env, IList<Ticket> tickets);

        /// <summary>
        /// Disconnects all tickets.
        /// </summary>
        /// <param name="env">The environment.</param>
        /// <param name="tickets">Instance of list of tickets.</param>
        /// <returns>Instance of bool.</returns>
        Task<bool> DisconnectSessionsAsync(Context env, IList<Ticket> tickets);

        /// <summary>
        /// Logs off all tickets.
        /// </summary>
        /// <param name="env">The environment.</param>
        /// <param name="tickets">Instance of list of tickets.</param>
        /// <returns>Instance of bool.</returns>
        bool LogoffSessions(Context env, IList<Ticket> tickets);

        /// <summary>
        /// Logs off all tickets.
        /// </summary>
        /// <param name="env">The environment.</param>
        /// <param name="tickets">Instance of list of tickets.</param>
        /// <returns>Instance of bool.</returns>
        Task<bool> LogoffSessionsAsync(Context env, IList<Ticket> tickets);
    }
}
