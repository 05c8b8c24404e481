/*
 * Wraps tickets with an HMAC integrity tag on the way out and checks them on the way back in.
 * Outgoing tickets are serialized to base64 and protected. Incoming values are verified, decoded,
 * and kept only if the ticket value is non-empty hexadecimal. Both directions use the one Hmac
 * held by the instance, and null input yields an empty list rather than null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using com.obrotro.wing;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    /// <summary>
    /// Helper class to verify tickets.
    /// </summary>
    public class TicketIntegrityHelper
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        private const string LogoffTicketHmacName = "logoffTicket";
        /// <summary>
        /// \A and \Z anchor the whole string, so "0a1F" matches but "0a 1F" or "0x1F" fails; \Z
        /// also accepts a single trailing newline.
        /// </summary>
        private static readonly Regex ValidTicketValuePattern = new Regex(@"\A[0-9a-fA-F]+\Z");
        private readonly Hmac hmac;

        public TicketIntegrityHelper(Hmac hmac = null)
        {
            // When no Hmac is passed in, the one registered under the logoffTicket name is
            // resolved from the service locator.
            this.hmac = hmac ?? ServiceLocation.GetInstance<Hmac>(LogoffTicketHmacName);
        }

        /// <summary>
        /// Creates ticket values that are integrity protected.
        /// The values are base64-encoded serialized tickets.
        /// </summary>
        public List<string> CreateProtectedTicketValues(IEnumerable<Ticket> tickets)
        {
            return tickets?.Select(this.CreateProtectedTicketValue).ToList() ?? new List<string>();
        }

        private string CreateProtectedTicketValue(Ticket ticket)
        {
            return this.hmac.IntegrityProtect(ticket.ToBase64());
        }

        /// <summary>
        /// Validates the externally provided protected ticket values and returns the tickets.
        /// Invalid ticket values are skipped.
        /// </summary>
        public List<Ticket> ParseValidTicketValues(IEnumerable<string> externalTickets)
        {
            // Each value is checked on its own: rejected values become null in the projection and
            // are filtered out, so the result can be shorter than the input and one bad value
            // never fails the whole batch.
            return externalTickets?.Select(this.ParseAndValidateTicketValue)
                                  .Where(ticket => ticket != null)
                                  .ToList() ?? new List<Ticket>();
        }

        private Ticket ParseAndValidateTicketValue(string externalTicketValue)
        {
            string base64;
            if (!this.hmac.IntegrityVerify(externalTicketValue, out base64))
            {
                Tracer.WriteError("Invalid ticket, no valid hmac found.");
                return null;
            }

            var ticket = Ticket.FromBase64(base64);
            if (ticket == null)
            {
                Tracer.WriteError("Invalid ticket, not base64 encoded.");
                return null;
            }

            if (string.IsNullOrEmpty(ticket.Value) || !ValidTicketValuePattern.IsMatch(ticket.Value))
            {
                Tracer.WriteError("Invalid ticket, empty or contains non-hex characters.");
                return null;
            }

            return ticket;
        }
    }
}
