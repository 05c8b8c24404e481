/*
 * Models a gateway entry in a store, keyed by Key, which also serves as the ICommonGateway Id. The
 * constructors fill in empty lists, a one-hour STA bypass duration and an empty certificate
 * collection, so a new gateway has no null collections. Clone asks the overridable GetClonable for
 * a blank instance and then copies each field onto it, giving each collection its own copy.
 */
using System;
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.Roaming;
using ICommonGateway = Obrotro.StoreFront.Model.Common.ICommonGateway;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A Gateway definition within the StoreFront Store service, to be used by Farms
    /// </summary>
   public class StoreGateway : IConfigObject, ICommonGateway
    {
        public string Key { get; private set; }
        /// <summary>
        /// This is an explicit implementation, so Id is visible only through an ICommonGateway
        /// reference, and it always equals Key.
        /// </summary>
        string ICommonGateway.Id
        {
            get { return Key; }
        }
        public string Name { get; set; }
        public string Address { get; set; }
        public bool SessionReliability { get; set; }
        public bool RequestTicketTwoSTAs { get; set; }
        public List<string> Hostnames { get; set; }
        public List<SecureTicketAuthorityUrl> SecureTicketAuthorityUrls { get; set; }
      
        public TimeSpan StasBypassDuration { get; set; }
        public bool StasUseLoadBalancing { get; set; }
        public Certificates NetScalerTrustCertificates { get; set; }
 
        /// <summary>
        /// Gateway constructor for a gateway with no key yet
        /// </summary>
        public StoreGateway() : this(null)
        {
        }

        /// <summary>
        /// Gateway constructor
        /// </summary>
        /// <param name="key">The unique key within the store</param>
        public StoreGateway(string key)
        {
            Key = key;
            SecureTicketAuthorityUrls = new List<SecureTicketAuthorityUrl>();
            StasBypassDuration = TimeSpan.FromHours(1);
            Hostnames = new List<string>();
            NetScalerTrustCertificates = new Certificates();
        }

        public virtual StoreGateway Clone()
        {
            // Going through GetClonable lets a subclass return its own type here; the copying
            // below then works on that instance.
            var c = GetClonable(Key);
            c.Name = Name;
            c.Key = Key;
            c.Address = Address;
            c.SessionReliability = SessionReliability;
            c.RequestTicketTwoSTAs = RequestTicketTwoSTAs;
            // New lists are made, so adding or removing hostnames or STA URLs on the clone does
            // not change this gateway's lists.
            c.Hostnames = new List<string>(Hostnames);
            c.SecureTicketAuthorityUrls = new List<SecureTicketAuthorityUrl>(SecureTicketAuthorityUrls);
            c.StasBypassDuration = StasBypassDuration;
            c.StasUseLoadBalancing = StasUseLoadBalancing;
            c.NetScalerTrustCertificates = NetScalerTrustCertificates.Clone();
            return c;
        }

        public override string ToString()
        {
            return Name;
        }


        /// <summary>
        /// Overrides should return a new instance of their own type built with the given key; Clone
        /// fills in the remaining fields.
        /// </summary>
        protected virtual StoreGateway GetClonable(string key)
        {
            return new StoreGateway(key);
        }

    }
}
