/*
 * Defines the target store model and its feed entries. DesiredStore is a plain property bag. DDC
 * replaces missing host and URL arrays with empty ones and has helpers for choosing where to
 * connect, printing a summary and reading the load-balance flag.
 */
using System;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.Store;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Models
{
    public class DesiredStore
    {
        public int StoreNumber { get; set; }
        public string Customer { get; set; }
        public string ServiceTemplateUri { get; set; }
        public string ExternalHostname { get; set; }
        public string CustomerGuid { get; set; }
        public string GatewayServiceUrl { get; set; }
        public bool UseGatewayService { get; set; }
        public bool UseTwoFactorAuth { get; set; }
        public string AuthDomain { get; set; }

        public string AuthenticationMethod { get; set; }
        public string IdpType { get; set; }
        public DDC[] DDCs { get; set; }
        public CcUserStyle UserStyle { get; set; }
        public string ETag { get; set; }

        public CcPreferences Preferences { get; set; }
    }

    public class DDC
    {
        /// <summary>
        /// Null host or URL arrays become empty arrays, so DdcHosts and ServiceUrls are non-null
        /// right after construction.
        /// </summary>
        public DDC(string[] ddcHost, string[] serviceUrls, int ddcPortNumber, TransportType transportType, string loadBalance,
            string type, string product, string restrictPoPs, string guid, string feedId)
        {
            DdcHosts = ddcHost ?? new string[0];
            ServiceUrls = serviceUrls ?? new string[0];
            DdcPortNumber = ddcPortNumber;
            TransportType = transportType;
            LoadBalance = loadBalance;
            Type = type;
            Product = product;
            RestrictPoPs = restrictPoPs;
            Guid = guid;
            FeedId = feedId;
        }

        /// <summary>
        /// Same as the shorter constructor but also records FarmType; the shorter one leaves
        /// FarmType at its enum default.
        /// </summary>
        public DDC(string[] ddcHost, string[] serviceUrls, int ddcPortNumber, TransportType transportType, string loadBalance,
            string type, FarmType farmType, string product, string restrictPoPs, string guid, string feedId)
            : this(ddcHost, serviceUrls, ddcPortNumber, transportType, loadBalance, type, product, restrictPoPs, guid, feedId)
        {
            FarmType = farmType;
        }

        public string[] DdcHosts { get; set; }
        public string[] ServiceUrls { get; set; }
        public int DdcPortNumber { get; set; }
        public TransportType TransportType { get; set; }
        public string Type { get; set; }
        public string LoadBalance { get; set; }
        public FarmType FarmType { get; set; }
        public string Product { get; set; }
        public string RestrictPoPs { get; set; }
        public string Guid { get; set; }
        public string FeedId { get; set; }

        /// <summary>
        /// Returns the service URLs whenever there is at least one, and the host names otherwise.
        /// This matches feed settings that fill only one of the two lists: no URLs and hosts {a, b}
        /// yield {a, b}.
        /// </summary>
        public string[] GetLocations()
        {
            return CoreUtilities.CollectionUtils.IsNullOrEmpty(ServiceUrls)
                ? DdcHosts
                : ServiceUrls;
        }

        public override string ToString()
        {
            return $"[DDCHosts:{(DdcHosts == null ? "<null>" : DdcHosts.ToArrayString(","))},Product:{Product},RestrictPoPs:{RestrictPoPs},Guid:{Guid}]";
        }

        /// <summary>
        /// Case-sensitive exact match, so only "on" gives true and "ON" or "off" give false. The
        /// argument must not be null.
        /// </summary>
        public static bool LoadBalanceSettingToBool(string loadBalanceSetting)
        {
            return (loadBalanceSetting.Equals("on"));
        }
    }
}
