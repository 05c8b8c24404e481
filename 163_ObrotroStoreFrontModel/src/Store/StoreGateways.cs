using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// Specifies a collection of StoreGateway
    /// </summary>
    public class StoreGateways : Collection<StoreGateway>, IConfigObject
    {
        public bool RequireTokenConsistency { get; set; }

        /// <summary>
        /// Clones this store gateway object.
        /// </summary>
        /// <returns>The cloned StoreGateways</returns>
        public StoreGateways Clone()
        {
            // RequireTokenConsistency is copied before the items, and each gateway goes through
            // InsertItem.
            var clonedGateways = new StoreGateways {RequireTokenConsistency = this.RequireTokenConsistency};
            this.Items.ToList().ForEach(oGw => clonedGateways.Add(oGw.Clone()));
            
            return clonedGateways;
        }

        /// <summary>
        /// Adds the specified StoreGateway to the collection of Gateways (preventing objects of same name from being added)
        /// </summary>
        /// <param name="index">index of StoreGateway</param>
        /// <param name="item">the StoreGateway</param>
        protected override void InsertItem(int index, StoreGateway item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // A key match, ignoring case, removes every existing gateway with the same Name
            // (case-sensitive), not the one with the same key. If the names differ, both gateways
            // stay. Removing from Items also shifts the index the new item is inserted at.
            if (Items.Any(
                itm => itm.Key.Equals(item.Key, StringComparison.OrdinalIgnoreCase)))
                Items.RemoveAll(
                    itm => itm.Name.Equals(item.Name)
                );
            base.InsertItem(index, item);
        }

        /// <summary>
		/// Removes the StoreGateways from the collection using the specified ids
		/// </summary>
		/// <param name="id">The list of ids of the StoreGateways to remove</param>
        public void RemoveRangeById(List<string> id)
        {
            // Any id absent from the collection, ignoring case, fails the whole call before
            // anything is removed. A null list throws NullReferenceException.
            if (id.Except(Items.Select(itm => itm.Key),StringComparer.OrdinalIgnoreCase).Any())
                throw new Exception("The Gateway Ids specified do not match the configured Gateways");
            // A duplicate id in the list passes the check above but then throws on its second
            // removal, after the first was removed.
            id.ForEach(this.RemoveById);
        }

        /// <summary>
        /// Removes a StoreGateway from the Collection
        /// </summary>
        /// <param name="id">The id of the StoreGateway to remove</param>
        public void RemoveById(string id)
        {
            if (id == null)
                throw new ArgumentNullException("id");
            // Only the first gateway whose key matches, ignoring case, is removed.
            var n = Items.FirstOrDefault(itm => itm.Key.Equals(id, StringComparison.OrdinalIgnoreCase));

            if (n == null)
                throw new Exception("A Gateway with the specified id does not exist");

            Items.Remove(n);
        }

        /// <summary>
        /// Removes a StoreGateway from the Collection by Name
        /// </summary>
        /// <param name="name">The name of the StoreGateway to remove</param>
        public void RemoveByName(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            // Name matching here ignores case, unlike the duplicate check in InsertItem.
            var n = Items.FirstOrDefault(itm => itm.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

            if (n == null)
                throw new Exception("A Gateway with the specified name does not exist");

            Items.Remove(n);
        }

        /// <summary>
        /// Updates a Gateway entry in the collection with the specified RoamingGateway
        /// </summary>
        /// <param name="gateway">The gateway to use as a template to update</param>
        public void Update(RoamingGateway gateway)
        {
            // An unknown gateway id is ignored silently rather than added.
            var n = Items.FirstOrDefault(gw => gw.Key.Equals(gateway.Id, StringComparison.OrdinalIgnoreCase));
            if (n == null) return;
            n.Name = gateway.Name;
            n.Address = gateway.IpAddress;
            n.SessionReliability = gateway.SessionReliability;
            n.RequestTicketTwoSTAs = gateway.RequestTicketTwoStas;
            n.StasUseLoadBalancing = gateway.StasUseLoadBalancing;
            n.StasBypassDuration = gateway.StasBypassDuration;
            n.Hostnames.Clear();
            // Hostnames are rebuilt from the location authority, plus the GSLB authority when
            // present. Location must be non-null.
            n.Hostnames.Add(gateway.Location.Authority);
            if (gateway.GslbLocation != null)
                n.Hostnames.Add(gateway.GslbLocation.Authority);
            n.SecureTicketAuthorityUrls.Clear();
            // STA URLs are replaced by the roaming gateway's list, so the items are shared, not
            // copied.
            n.SecureTicketAuthorityUrls.AddRange(gateway.SecureTicketAuthorityUrls);
        }
    }
}
