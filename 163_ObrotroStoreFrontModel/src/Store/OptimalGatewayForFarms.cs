/*
 * Represents a store gateway bound to named farms and zones, with a flag for direct access and a
 * reserved key that marks the no-gateway entry. It can be built empty, from a key, or by copying
 * connection settings from a roaming gateway. Clone takes the copy made by the base class, copies
 * the direct-access flag, and gives the clone its own Farms and Zones lists. GetClonable supplies
 * a new instance of this type under the current Key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework;
using Obrotro.StoreFront.Model.Roaming;

namespace Obrotro.StoreFront.Model.Store
{
    [DebuggerDisplay("{Key},{Name},Farms:{Farms.Count}")]
    public class OptimalGatewayForFarms : StoreGateway
    {
        // Key of the entry that means "never connect through the gateway".
        const string NeverLaunchThroughGatewayId = "_";

        public bool EnabledOnDirectAccess { get; set; }
        
        public List<string> Farms { get; private set; }
        
        public List<string> Zones { get; private set; }

        /// <summary>
        /// Ordinal, case-sensitive match against the reserved key; OptimalGatewaysForFarms skips
        /// its SecureTicketAuthorityUrls requirement for such entries.
        /// </summary>
        public bool NeverLaunchThroughGateway { get { return Key == NeverLaunchThroughGatewayId; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="OptimalGatewayForFarms" /> class.
        /// </summary>
        public OptimalGatewayForFarms() : base()
        {
            // Both lists start empty, so callers can add names at once.
            Farms = new List<string>();
            Zones = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OptimalGatewayForFarms" /> class.
        /// </summary>
        public OptimalGatewayForFarms(string key) : base(key)
        {
            Farms = new List<string>();
            Zones = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OptimalGatewayForFarms"/> class.
        /// </summary>
        /// <param name="roamingGateway">The roaming gateway.</param>
        /// <exception cref="System.ArgumentNullException">roamingGateway</exception>
        /// <exception cref="System.Exception">Optimal launch gateway requires at least one SecureTicketUrl</exception>
        public OptimalGatewayForFarms(RoamingGateway roamingGateway) : this(roamingGateway.Id)
        {
            if(roamingGateway == null)
                throw new ArgumentNullException("roamingGateway");

            if (roamingGateway == null)
                throw new Exception("Optimal launch gateway requires at least one SecureTicketAuthorityUrl");

            Name = roamingGateway.Name;
            Address = roamingGateway.IpAddress;
            SessionReliability = roamingGateway.SessionReliability;
            RequestTicketTwoSTAs = roamingGateway.RequestTicketTwoStas;
            // Location is read without a null check, so it must be set; a GSLB authority, when
            // present, becomes a second hostname.
            Hostnames.Add(roamingGateway.Location.Authority);
            if (roamingGateway.GslbLocation != null)
            {
                Hostnames.Add(roamingGateway.GslbLocation.Authority);
            }
            // A null URL list adds nothing here.
            if (roamingGateway.SecureTicketAuthorityUrls != null)
            {
                SecureTicketAuthorityUrls.AddRange(roamingGateway.SecureTicketAuthorityUrls);
            }
            StasBypassDuration = roamingGateway.StasBypassDuration;
            StasUseLoadBalancing = roamingGateway.StasUseLoadBalancing;
        }

        public override StoreGateway Clone()
        {
            var clone = base.Clone() as OptimalGatewayForFarms;

            // Thrown when base.Clone produced an object not of this type, since the added fields
            // could not then be copied.
            if (clone == null)
            {
                throw new NullReferenceException("OptimalGatewayForFarms");
            }

            clone.EnabledOnDirectAccess = EnabledOnDirectAccess;
            // Fresh lists copy the names, so later edits to the clone's Farms or Zones leave this
            // instance unchanged.
            clone.Farms = new List<string>(Farms);
            clone.Zones = new List<string>(Zones);

            return clone;
        }

        protected override StoreGateway GetClonable(string key)
        {
            return new OptimalGatewayForFarms(Key);
        }
    }
}
