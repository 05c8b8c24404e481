using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    [DebuggerDisplay("Count:{Count}")]
    public class OptimalGatewaysForFarms : Collection<OptimalGatewayForFarms>, IConfigObject
    {
        public OptimalGatewaysForFarms Clone()
        {
            var clonedOptimalGateways = new OptimalGatewaysForFarms();
            // Clones each gateway so the copy can be edited without touching this collection; each
            // Add goes through the same checks as any other insert.
            Items.ToList().ForEach(oGw=>clonedOptimalGateways.Add((OptimalGatewayForFarms)oGw.Clone()));
            return clonedOptimalGateways;
        }

        /// <summary>
        /// All inserts, Add included, pass through here. Order of checks: null, ticket authorities
        /// (not needed for "_"), at least one farm or zone, then no farm or zone already claimed by
        /// another gateway.
        /// </summary>
        protected override void InsertItem( int index, OptimalGatewayForFarms item )
        {
            if ( item == null )
                throw new ArgumentNullException( "item" );

            if ( !item.NeverLaunchThroughGateway && item.SecureTicketAuthorityUrls.Count == 0 )
                throw new Exception( "At least one SecureTicketAuthorityUrls required" );

            var newFarms = item.Farms ?? new List<string>();
            var newZones = item.Zones ?? new List<string>();

            if (!newFarms.Any() && !newZones.Any())
            {
                throw new Exception("At least one farm or zone is required for an optimal Gateway");
            }

            // Matching is case-sensitive; "FarmA" and "farma" count as different farms. Example:
            // existing ["A","B"] and new ["B","C"] is rejected, listing "B".
            var existingFarms = Items.SelectMany(og => og.Farms).Intersect(newFarms).ToList();
            if ( existingFarms.Any() )
                throw new Exception( string.Format( "An Optimal gateway is already defined for farms: {0}", existingFarms.ToArrayString( "," ) ) );

            var existingZones = Items.SelectMany(og => og.Zones).Intersect(newZones).ToList();
            if (existingZones.Any())
                throw new Exception(string.Format("An Optimal gateway is already defined for zones: {0}", existingZones.ToArrayString(",")));

            base.InsertItem( index, item );
        }

        /// <summary>
        /// Removes a range of <see cref="OptimalGatewayForFarms" />s from this collection based upon their name.
        /// <para>
        /// Throws an <see cref="ArgumentNullException"/> if the list of names is null
        /// Throws an <see cref="Exception"/> if any of the specified names does not match a configured gateway.
        /// </para>
        /// </summary>
        /// <param name="name">The list of unique names to remove from the collection.</param>
        public void RemoveRangeByName(List<string> name)
        {
            // All names are checked against Keys, ignoring case, before anything is removed, so an
            // unknown name removes nothing. RemoveByName below matches on Name, not Key, so the
            // two checks use different fields.
            if ( name.Except( Items.Select( itm => itm.Key ), StringComparer.OrdinalIgnoreCase ).Any() )
                throw new Exception( "The Optimal Gateway Names specified do not match the configured Gateways" );

            name.ForEach( RemoveByName );
        }
 
        /// <summary>
        /// Removes the <see cref="OptimalGatewayForFarms" />, if it exists. The case of the specified 
        /// name is ignored when looking for a match.
        /// <para>
        /// Can throw an <see cref="Exception"/> if the name is not found in the collection.
        /// </para>
        /// </summary>
        /// <param name="name">The name the of Optimal Gateway to remove from the collection.</param>
        public void RemoveByName(string name)
        {
            if ( name == null )
                throw new ArgumentNullException( "name" );

            // Only the first match, ignoring case, is removed; any later gateway with the same
            // name stays.
            var gatewayToRemove = Items.FirstOrDefault( itm => itm.Name.Equals( name, StringComparison.OrdinalIgnoreCase ) );

            if ( gatewayToRemove == null )
            {
                throw new Exception("An Optimal Gateway with the specified name does not exist");
            }

            // Removes from Items directly, bypassing Collection.RemoveItem, so a RemoveItem
            // override would not run.
            Items.Remove( gatewayToRemove );
        }

        /// <summary>
        /// Finds optimal gateways by farm name.
        /// </summary>
        /// <param name="farmNames">The list of farm names to search for.</param>
        /// <returns>
        /// All Optimal Gateways that have at least one farm name in common with the farms specified in the 
        /// <paramref name="farmNames"/> parameter.
        /// </returns>
        public IEnumerable<OptimalGatewayForFarms> FindByFarmName( List<string> farmNames )
        {
            if ( farmNames == null )
                throw new ArgumentNullException( "farmNames" );

            // Lazy: the filter runs when the result is enumerated, against the collection as it is
            // at that moment.
            return Items.Where( itm => itm.Farms.Intersect( farmNames ).Any() );
        }

        /// <summary>
        /// Updates the gateway to match the state passed in.
        /// </summary>
        /// <param name="gateway">The gateway.</param>
        /// <param name="enabledOnDirectAccess">New value for enabledOnDirectAccess</param>
        /// <param name="optimalFarms">New farms list</param>
        public void UpdateGateway(RoamingGateway gateway, bool? enabledOnDirectAccess = null, List<string> optimalFarms = null)
        {
            if (gateway == null)
                throw new ArgumentNullException("gateway");

            // Found by Key against the roaming gateway's Id, ignoring case.
            var optimalGateway = Items.FirstOrDefault(gw => gw.Key.Equals(gateway.Id, StringComparison.OrdinalIgnoreCase));

            // Nothing to update if it got deleted
            if (optimalGateway == null)
                return;

            optimalGateway.Name = gateway.Name;
            optimalGateway.Address = gateway.IpAddress;
            optimalGateway.SessionReliability = gateway.SessionReliability;
            optimalGateway.RequestTicketTwoSTAs = gateway.RequestTicketTwoStas;
            optimalGateway.StasUseLoadBalancing = gateway.StasUseLoadBalancing;
            optimalGateway.StasBypassDuration = gateway.StasBypassDuration;
            // Hostnames and ticket URLs are replaced, not merged, and follow the same order as the
            // constructor: location authority first, then GSLB.
            optimalGateway.Hostnames.Clear();
            optimalGateway.Hostnames.Add(gateway.Location.Authority);
            optimalGateway.SecureTicketAuthorityUrls.Clear();
            // This bypasses the insert check, so an update can leave the list empty.
            optimalGateway.SecureTicketAuthorityUrls.AddRange(gateway.SecureTicketAuthorityUrls);
            if (gateway.GslbLocation != null)
            {
                optimalGateway.Hostnames.Add(gateway.GslbLocation.Authority);
            }

            if (enabledOnDirectAccess.HasValue)
            {
                optimalGateway.EnabledOnDirectAccess = enabledOnDirectAccess.Value;
            }

            // A null list leaves the farms as they are; an empty list clears them. This skips the
            // duplicate-farm check done on insert.
            if (optimalFarms != null)
            {
                optimalGateway.Farms.Clear();
                optimalGateway.Farms.AddRange(optimalFarms);
            }

        }
    }
}
