namespace Obrotro.StoreFront.Model.Authentication
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The Netscaler gateway container .NET collection.
    /// </summary>
    public class NetscalerGateways : Collection<NetscalerGateway>, IConfigObject
    {
        #region IConfigObject Members

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>A Duplicate of this object</returns>
        public NetscalerGateways Clone()
        {
            NetscalerGateways clonedAgBasic = new NetscalerGateways();
            // Each gateway is cloned, so edits to a copy's members or endpoints do not reach this
            // collection.
            Items.ToList().ForEach(ng => clonedAgBasic.Add(ng.Clone()));
            return clonedAgBasic;
        }
        #endregion

        /// <summary>
        /// The insert item.
        /// </summary>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Argument null exception
        /// </exception>
        protected override void InsertItem(int index, NetscalerGateway item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Any gateway with the same name, ignoring case, is removed first. Adding therefore
            // acts as a replace, and names stay unique. Example: inserting "GW1" drops an existing
            // "gw1".
            Items.RemoveAll(itm => itm.Name.Equals(item.Name, StringComparison.OrdinalIgnoreCase));

            base.InsertItem(index, item);
        }

        /// <summary>
        /// Updates the netscaler with the specified roaming gateway.
        /// </summary>
        /// <param name="gateway">The roaming gateway.</param>
        /// <exception cref="ArgumentNullException">Parameters cannot be null</exception>
        public void Update(RoamingGateway gateway)
        {
            if (gateway == null)
            {
                throw new ArgumentNullException("gateway");
            }

            // The roaming gateway's Id is matched against Name, ignoring case.
            NetscalerGateway n = Items.FirstOrDefault(itm => itm.Name.Equals(gateway.Id, StringComparison.OrdinalIgnoreCase));

            if (n == null)
            {
                // A roaming gateway with no matching entry is ignored without error.
                return;
            }

            // set members
            n.Members.Clear();
            // Members are rebuilt from scratch. The first is for the location host. When
            // GslbLocation is set, a second is added for that host, and both use the same IP
            // address.
            n.Members.Add(new Member { Address = gateway.IpAddress, Name = gateway.Location.Host });
            if (gateway.GslbLocation != null)
            {
                n.Members.Add(new Member { Address = gateway.IpAddress, Name = gateway.GslbLocation.Host });
            }

            // Endpoints are rebuilt too. There is at most one, named "Callback1", and none when
            // CallbackUrl is null.
            n.NetscalerEndpoints.Clear();
            if (gateway.CallbackUrl != null)
            {
                n.NetscalerEndpoints.Add(
                    new NetscalerEndpoint(String.Format(CultureInfo.InvariantCulture, "Callback{0}", 1)) { WebServiceUri = gateway.CallbackUrl });
            }
        }

        /// <summary>
        /// Removes the specified NetscalerGateway with the id.
        /// </summary>
        /// <param name="id">The NetscalerGateway id.</param>
        /// <exception cref="ArgumentNullException">Parameters cannot be null.</exception>
        public void Remove(string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            // Removes every gateway whose name matches id, ignoring case. An unknown id does
            // nothing.
            Items.RemoveAll(gw => gw.Name.Equals(id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Indicates whether a NetscalerGateway with the same id as the specified RoamingGateway exists.
        /// </summary>
        /// <param name="gateway">The roaming gateway.</param>
        /// <returns>true if the NetscalerGateway is configured with the same id as the RoamingGateway; false otherwise</returns>
        public bool Uses(RoamingGateway gateway)
        {
            // gateway must be non-null. Matching uses the same case-insensitive name rule as
            // Update.
            return Items.Any(itm => itm.Name.Equals(gateway.Id, StringComparison.OrdinalIgnoreCase));
        }
    }
}
