/*
 * Pairs an enumeration type with a list of sessions. The list is null until it is set.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.SessionState
{
    public class SessionState
    {
        public EnumerationType EnumerationType { get; set; }
        public List<Session> Sessions { get; set; }
    }
}
