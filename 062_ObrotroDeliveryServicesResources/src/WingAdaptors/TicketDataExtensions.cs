using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing;
using com.obrotro.wing.core.xmlclient.util;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Turns the tickets a launch stored in its operation's ticket cache into the launch result's tickets.
    /// </summary>
    internal static class TicketDataExtensions
    {
        public static List<Ticket> ConvertToTicketsList(this List<TicketData> tickets)
        {
            return tickets.Select(t => new Ticket { Tag = t.Tag, Value = t.Ticket, FarmName = t.FarmName }).ToList();
        }
    }
}
