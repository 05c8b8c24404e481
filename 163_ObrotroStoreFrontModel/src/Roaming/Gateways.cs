/*
 * Holds the configured roaming gateways and checks each gateway as it is added. It rejects nulls,
 * names already present (ignoring case), and inconsistent combinations of logon, smart card
 * fallback and session reliability. Collection<T> routes Add and Insert through InsertItem, so
 * these checks apply to both calls, including the adds made by Clone. The class also finds
 * gateways by id or by location URL and builds a display name that is not yet taken.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class Gateways : Collection<RoamingGateway>, IConfigObject
    {
        public Gateways Clone()
        {
            var clonedGws = new Gateways();
            // Items is copied to a list before the loop. Each clone goes through Add and therefore
            // through the InsertItem checks, just like a new gateway.
            Items.ToList().ForEach((gw) => { clonedGws.Add(gw.Clone()); });
            
            return clonedGws;
        }

        protected override void InsertItem(int index, RoamingGateway item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Names are compared ignoring case, so "GW1" and "gw1" clash and the second one is
            // refused.
            if (Items.Any(itm => itm.Name.Equals(item.Name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new Exception("A Gateway with that name already exists");
            }

            // UsedForHDXOnly logon is allowed only when the gateway can route HDX, meaning it has an
            // STA and a Location.
            if (item.Logon == GatewayLogonType.UsedForHDXOnly && !item.HdxRoutingCapable)
            {
                throw new Exception(string.Format("Logon type cannot be {0} without at least one STA configured", item.Logon));
            }

            // SmartCard is never accepted as the fallback, whatever the main logon is.
            if (item.SmartCardFallback == GatewayLogonType.SmartCard)
            {
                throw new Exception(string.Format("SmartCardFallback logon method cannot be {0}", item.SmartCardFallback));
            }

            // A fallback other than None is allowed only when the main logon is SmartCard. For
            // example, Logon None with fallback UsedForHDXOnly is refused here, while Logon
            // SmartCard with fallback None passes.
            if (item.Logon != GatewayLogonType.SmartCard && item.SmartCardFallback != GatewayLogonType.None)
            {
                throw new Exception(string.Format("SmartCardFallback logon method cannot be be {0} when {1} Logon is used", item.SmartCardFallback, item.Logon));
            }

            // Asking for tickets from two STAs needs session reliability switched on.
            if (!item.SessionReliability && item.RequestTicketTwoStas)
            {
                throw new Exception("RequestTicketTwoSTA requires SessionReliability to be enabled");
            }
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Compares ids ignoring case and returns null when nothing matches. A null id throws
        /// before the search starts.
        /// </summary>
        public RoamingGateway Find(string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            return Items.FirstOrDefault(gw => gw.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Finds the gateways whose location matches the specified gateway url.
        /// </summary>
        public List<RoamingGateway> FindNetScalerGatewayUsingCriteria(Uri gatewayUrl)
        {
            // Returns an empty list, never null, when nothing matches, which includes a null
            // gatewayUrl.
            var matchingGateways = this.Where(gw => IsAddressMatch(gw, gatewayUrl)).ToList();
            return matchingGateways;
        }

        /// <summary>
        /// Check if there is an address match between this gateway record and the specified gateway url
        /// Currently only checking against gateway location
        /// </summary>
        private static bool IsAddressMatch(RoamingGateway gateway, Uri gatewayUrl)
        {
            bool isMatch = false;

            if (gatewayUrl != null)
            {
                // Uri.Equals compares the two addresses rather than object identity, and a gateway
                // whose Location is null never matches.
                isMatch = gatewayUrl.Equals(gateway.Location);
            }
            
            return isMatch;
        }

        /// <summary>
        /// Check if there is a match between the two thumbprints lists specified and return true if there is any overlap
        /// </summary>
        private static bool IsTrustCertificateMatch(RoamingGateway gateway, IEnumerable<string> trustThumbprints)
        {
            // True when at least one thumbprint appears in both sequences, ignoring case. If
            // either side is empty, the result is false.
            return gateway.NetScalerTrustCertificates
                        .Select(cert => cert.Thumbprint)
                        .Intersect(trustThumbprints, StringComparer.OrdinalIgnoreCase)
                        .Any();
        }

        public string GenerateUniqueName(string gatewayHost, int gatewayPort)
        {
            if (gatewayHost == null)
            {
                throw new ArgumentNullException("gatewayHost");
            }

            var incrementValue = 1;

            var gatewayHostStr = string.Format("{0} {1}", gatewayHost, gatewayPort);
            var uniqueName = gatewayHostStr;

            // The first candidate is host and port separated by a space; while a gateway already
            // has that name, the candidate becomes host, port and a counter in brackets. Example:
            // with "h 443" and "h 443 (1)" taken, the loop tries "h 443 (1)" and then returns "h
            // 443 (2)". This name test is case-sensitive.
            while (this.Any(gw => gw.Name.Equals(uniqueName)))
            {
                uniqueName = string.Format("{0} {1} ({2})", gatewayHost, gatewayPort, incrementValue);
                incrementValue++;
            }
            return uniqueName;
        }
    }
}
