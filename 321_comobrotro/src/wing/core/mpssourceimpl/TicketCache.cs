/*
 * Keeps a list of tickets, each with a tag, farm name and expiry time. Expired tickets are dropped
 * at the start of every public call. All public methods are synchronized on the instance, so
 * stores and reads never interleave.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using com.obrotro.wing.core.xmlclient.util;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    ///   Cache of tickets per User
    /// </summary>
    public class TicketCache
    {
        private readonly List<TicketData> tickets = new List<TicketData>();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public List<TicketData> getTickets()
        {
            RemoveExpiredTickets();
            // Returns a new list, so callers can iterate or change it without touching the cached
            // list or holding the lock.
            return new List<TicketData>(tickets);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void storeTicket(string ticketTag, string ticket, string farmName, TimeSpan ticketTtl)
        {
            RemoveExpiredTickets();
            // Expiry is absolute: a one-hour ttl stored now is removed by the first call after now
            // plus one hour. Tags are not checked, so storing the same tag twice adds two entries.
            var ticketData = new TicketData {Tag = ticketTag, Ticket = ticket, FarmName = farmName, ExpiryTime = SystemTime.Now + ticketTtl};
            tickets.Add(ticketData);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void storeTicket(string ticketTag, string ticket, string farmName)
        {
            RemoveExpiredTickets();
            // DateTime.MaxValue means this ticket never expires, since no current time can be
            // greater.
            var ticketData = new TicketData {Tag = ticketTag, Ticket = ticket, FarmName = farmName, ExpiryTime = System.DateTime.MaxValue};
            tickets.Add(ticketData);
        }

        private void RemoveExpiredTickets()
        {
            DateTime currentTime = SystemTime.Now;
            // Strict greater-than keeps a ticket whose expiry equals the current time.
            tickets.RemoveAll(t => currentTime > t.ExpiryTime);
        }
    }
}
