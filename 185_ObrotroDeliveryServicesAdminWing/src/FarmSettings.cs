/*
 * Holds the settings for one farm. The constructor fills in defaults, and callers then overwrite
 * properties and fill the server and zone lists in place. The farm type is not stored; it is read
 * through the current Platform. Equality compares the name, both ports, the transport, the four
 * integer timing and failure settings, and the ordered server list. Platform, LoadBalance, the XML
 * validation settings and Zones take no part in it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    public class FarmSettings
    {
        /// <summary>
        /// The numeric defaults below are applied only by the constructor. Later assignments
        /// replace them without any range check.
        /// </summary>
        private const int DefaultAllFailedBypassDuration = 0;
        private const int DefaultBypassDuration = 60;
        private const int DefaultMaxFailedServersPerRequest = 0;
        private const int DefaultTicketTimeToLive = 200;
        private const bool DefaultLoadBalance = true;
        private const bool DefaultXMLValidationEnabled = false;
        private const string DefaultFarmName = "Farm 1";
        /// <summary>
        /// Both lists are created once per instance and exposed through getter-only properties.
        /// Callers add and remove entries but can never swap in another list, so references held
        /// elsewhere stay live.
        /// </summary>
        private readonly List<string> servers = new List<string>();
        private readonly List<string> zones = new List<string>();

        public FarmSettings()
        {
            FarmName = DefaultFarmName;
            // The first available platform is RalveVan, so new farms start as RalveVan.
            Platform = Platform.AvailablePlatforms[0];
            LoadBalance = DefaultLoadBalance;

            XMLValidationEnabled = DefaultXMLValidationEnabled;
            XMLValidationSecret = "";

            // Port and SSLRelayPort are kept as strings and never parsed here. They start at 443
            // to match the HTTPS transport set on the next line.
            Port = "443";
            TransportType = XmlServiceTransport.HTTPS;
            SSLRelayPort = "443";

            AllFailedBypassDuration = DefaultAllFailedBypassDuration;
            BypassDuration = DefaultBypassDuration;
            MaxFailedServersPerRequest = DefaultMaxFailedServersPerRequest;
            TicketTimeToLive = DefaultTicketTimeToLive;
        }

        public string FarmName { get; set; }
        public string Port { get; set; }
        public string SSLRelayPort { get; set; }
        public XmlServiceTransport TransportType { get; set; }
        public Platform Platform { get; set; }
        public bool LoadBalance { get; set; }
        public bool XMLValidationEnabled { get; set; }
        public string XMLValidationSecret { get; set; }
        /// <summary>
        /// This getter dereferences Platform, so setting Platform to null makes it throw. The
        /// constructor always gives a non-null value, because AvailablePlatforms has two entries.
        /// </summary>
        public FarmType FarmType { get { return Platform.FarmType; } }

        public List<string> Servers
        {
            get { return servers; }
        }

        public List<string> Zones
        {
            get { return zones; }
        }

        public int AllFailedBypassDuration { get; set; }
        public int BypassDuration { get; set; }
        public int MaxFailedServersPerRequest { get; set; }
        public int TicketTimeToLive { get; set; }

        [Localizable(false)]
        public override string ToString()
        {
            return string.Format("FarmName: {0}", FarmName);
        }

        /// <summary>
        /// Checks run from cheapest to costliest, and the element-by-element server comparison
        /// comes last.
        /// </summary>
        public bool Equals(FarmSettings other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The static object.Equals treats two null names as equal and exactly one null name as
            // unequal, without calling through a null reference.
            if (!Equals(other.FarmName, FarmName))
            {
                return false;
            }
            // String != compares values ordinally and is case-sensitive, so "443" and " 443"
            // differ.
            if (other.Port != Port || other.SSLRelayPort != SSLRelayPort)
            {
                return false;
            }
            if (other.AllFailedBypassDuration != AllFailedBypassDuration ||
                other.BypassDuration != BypassDuration ||
                other.MaxFailedServersPerRequest != MaxFailedServersPerRequest)
            {
                return false;
            }

            if (other.TicketTimeToLive != TicketTimeToLive)
            {
                return false;
            }
            if (!Equals(other.TransportType, TransportType))
            {
                return false;
            }
            // This count check also guards the indexing below: other.Servers[i] can only go out of
            // range when the counts differ.
            if (other.Servers.Count != Servers.Count)
            {
                return false;
            }

            // The index overload of Where pairs position i in both lists, so order matters. For
            // example, ["a","b"] against ["a","c"] finds index 1, Any is true and the result is
            // false. ["a","b"] against ["b","a"] is also unequal.
            return !Servers.Where((t, i) => t != other.Servers[i]).Any();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact type check makes an instance of any subclass compare unequal, even when
            // every field matches.
            if (obj.GetType() != typeof (FarmSettings))
            {
                return false;
            }
            return Equals((FarmSettings) obj);
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running value by 397 and XORs in the next field's hash. The
            // unchecked block lets the multiplication wrap on overflow instead of throwing.
            unchecked
            {
                var result = (servers != null ? servers.GetHashCode() : 0);
                result = (result*397) ^ (FarmName != null ? FarmName.GetHashCode() : 0);
                result = (result*397) ^ (Port != null ? Port.GetHashCode() : 0);
                result = (result*397) ^ (SSLRelayPort != null ? SSLRelayPort.GetHashCode() : 0);
                result = (result*397) ^ TransportType.GetHashCode();
                result = (result*397) ^ AllFailedBypassDuration.GetHashCode();
                result = (result*397) ^ BypassDuration.GetHashCode();
                result = (result*397) ^ MaxFailedServersPerRequest.GetHashCode();
                result = (result*397) ^ TicketTimeToLive.GetHashCode();
                return result;
            }
        }
    }
}
