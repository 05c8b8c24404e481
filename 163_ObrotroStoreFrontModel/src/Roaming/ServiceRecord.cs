using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.Roaming
{
    /// <summary>
    /// A .NET class representing the serviceRecord element in a roamingServices document
    /// </summary>
	public class ServiceRecord : IConfigObject
    {
       

        /// <summary>
        /// These backing fields let the getters create an empty list on first read. A property set
        /// to null still yields an empty list when read again.
        /// </summary>
        private ServiceRecordGateways gateways;

        private ServiceRecordOptimalGateways optimalGateways;

        /// <summary>
        /// A reference to the service
        /// </summary>
        public string ServiceRef { get; private set; }

        /// <summary>
        /// This is the Service Record Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// This is a brief description of the service
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// This is a unique identifier for the service. No two service records may have the same identifier
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The type of service this is
        /// </summary>
        public ServiceType Type { get; set; }

        /// <summary>
        /// https://&lt;server1 FQDN&gt;/Obrotro/&lt;storename&gt;/discovery
        /// </summary>
        public string Address { get; set; }

        public ServiceBeacons Beacons { get; set; }

        /// <summary>
        /// The list of gateways configured for the main desktop view
        /// </summary>
        public ServiceRecordGateways Gateways
        {
            // Creates and keeps an empty list when none is set.
            get { return gateways ?? (gateways = new ServiceRecordGateways()); }
            set { gateways = value; }
        }

        public ServiceRecordOptimalGateways OptimalGateways
        {
            get { return optimalGateways ?? (optimalGateways = new ServiceRecordOptimalGateways()); }
            set { optimalGateways = value; }
        }

        /// <summary>
        /// ServiceRef has a private setter, so it can only be fixed here. Every collection starts
        /// empty rather than null.
        /// </summary>
        public ServiceRecord(string serviceRef)
        {
            ServiceRef = serviceRef;
            Beacons = new ServiceBeacons();
            Gateways = new ServiceRecordGateways();
            OptimalGateways = new ServiceRecordOptimalGateways();
        }

        /// <summary>
        /// Clone the roaming service record
        /// </summary>
        /// <returns>A new ServiceRecord with the same values as this one</returns>
        public ServiceRecord Clone()
        {
            // ServiceRef is passed through the constructor because its setter is private. Nested
            // collections are copied through their own Clone methods.
            return new ServiceRecord(ServiceRef)
            {
                Address = Address,
                Description = Description,
                Id = Id,
                Type = Type,
                Name = Name,
                Beacons = Beacons.Clone(),
                Gateways = Gateways.Clone(),
                OptimalGateways = OptimalGateways.Clone()
            };
        }
    }

    /// <summary>
    /// A .NET class representing the gateway element in the ServiceRecord element of a roamingServices document
    /// </summary>
    public class ServiceRecordGateway : IConfigObject
    {
       
        /// <summary>
        /// Is this service asscociated with the default gateway
        /// </summary>
        public bool Default { get; set; }

        /// <summary>
        /// The Gateway Name. If not specified then it will use the default
        /// </summary>
        public string Reference { get; private set; }

        /// <summary>
        /// The Roaming Gateway.
        /// </summary>
        public RoamingGateway Gateway { get; internal set;}

        public ServiceRecordGateway(string reference)
        {
            Reference = reference;
        }

        /// <summary>
        /// Clone this roaming gateway reference
        /// </summary>
        /// <returns>A clone of this roaming gateway reference</returns>
        public ServiceRecordGateway Clone()
        {
            // Gateway has an internal setter and is not carried over. The clone's ToString shows
            // Reference until Gateway is assigned.
            return new ServiceRecordGateway(Reference) { Default = Default };
        }

        public override string ToString()
        {
            // Shows the resolved gateway's name once linked, otherwise the raw reference.
            return Gateway == null ? Reference : Gateway.Name;
        }
    }

    public class UserAgentRedirect : IConfigObject
    {
        public string Pattern { get; set; }

        public bool IsMatch { get; set; }

        /// <summary>
        /// Clone the roaming user agent redirect record
        /// </summary>
        /// <returns>A new UserAgentRedirect with the same values as this one</returns>
        public UserAgentRedirect Clone()
        {
            return new UserAgentRedirect { IsMatch = IsMatch, Pattern = Pattern };
        }
    }

    /// <summary>
    /// A list of user agent patterns that all share one RedirectUrl.
    /// </summary>
    public class UserAgentsRedirect : List<UserAgentRedirect>, IConfigObject
    {
        public Uri RedirectUrl { get; set; }

        /// <summary>
        /// Clone the roaming user agent redirect record
        /// </summary>
        /// <returns>A new UserAgentsRedirect with the same values as this one</returns>
        public UserAgentsRedirect Clone()
        {
            // Uri instances are immutable, so the clone shares the same RedirectUrl object.
            var clonedUARedirect = new UserAgentsRedirect { RedirectUrl = RedirectUrl };

            ForEach(itm =>
            {
                clonedUARedirect.Add(itm.Clone());
            });

            return clonedUARedirect;
        }
    }

    /// <summary>
    /// A .NET class representing the serviceRecordBeacon object in a roamingServices document
    /// </summary>
	public class Beacon : IConfigObject
    {
        /// <summary>
        /// Id can only be set at construction. Path stays settable.
        /// </summary>
        public string Id { get; private set; }

        public string Path { get; set; }

        public Beacon(string id)
        {
            Id = id;
        }

        /// <summary>
        /// Clone the roaming beacon object
        /// </summary>
        /// <returns>A new Beacon with the same values as this one</returns>
        public Beacon Clone()
        {
            return new Beacon(Id) { Path = Path };
        }
    }

    /// <summary>
    /// A .NET class representing the serviceRecordBeacons element in a roamingServices document
    /// </summary>
    public class ServiceBeacons : IConfigObject
    {
        /// <summary>
        /// A list of internal addresses to be ued as beacons
        /// </summary>
        public Beacons Internal { get; set; }

        /// <summary>
        /// A list of external addresses to be ued as beacons
        /// </summary>
        public Beacons External { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so ToString can read Count directly.
        /// </summary>
        public ServiceBeacons()
        {
            Internal = new Beacons();
            External = new Beacons();
        }

        /// <summary>
        /// Clone this roaming service beacon entry
        /// </summary>        
        /// <returns>A new ServiceBeacons with the same values as this one</returns>
        public ServiceBeacons Clone()
        {
            return new ServiceBeacons
                       {
                           Internal = Internal.Clone(),
                           External = External.Clone() 
                       };
        }

        public override string ToString()
        {
            // For example, two internal and one external beacon give "Internal:2, External:1".
            return string.Format("Internal:{0}, External:{1}", Internal.Count, External.Count);
        }

    }
}
