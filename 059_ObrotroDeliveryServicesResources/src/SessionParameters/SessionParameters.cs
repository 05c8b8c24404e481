/*
 * Bundles two boolean session flags with a ticket list; flags default to false, the list to null.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.SessionParameters
{
	using com.obrotro.wing;

    public class SessionParameters
    {
        public bool IncludeActiveSessions { get; set; }

        public List<Ticket> Tickets { get; set; }

        public bool AppSessionsOnly { get; set; }
    }
}
