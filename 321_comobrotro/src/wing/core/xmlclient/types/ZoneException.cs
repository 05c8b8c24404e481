using System;

namespace com.obrotro.wing.core.xmlclient.types
{
    /// <summary>
    /// Thrown when there is a problem with our shadow tree data mapping which user is with which zone.
    /// </summary>
    public class ZoneException : Exception
    {
        /// <summary>
        /// The zone ID list is also used as the exception message.
        /// </summary>
        public ZoneException(string zoneIds) : base(zoneIds)
        {
            ZoneIds = zoneIds;
        }

        /// <summary>
        /// Will contain the list of zone IDs that did not match.
        /// </summary>
        public string ZoneIds { get; private set; }
        

    }
}
