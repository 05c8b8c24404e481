using System;
using System.Collections.ObjectModel;
using System.Linq;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A collection of Farms accessed by a Store service
    /// </summary>
    public class Farms : Collection<Farm>, IConfigObject
    {
    #region Public properties

        /// <summary>
        /// A reference to the Store service this configuration is associated with
        /// </summary>
        internal StoreService ParentService
        {
            get
            {
                return parentService;
            }
            set
            {
                parentService = value;
                // Every farm already in the collection is re-parented, so farms added earlier
                // follow a later change of service.
                Items.ForEach(itm => itm.ParentService = value);
            }
        }

    #endregion

    #region Other Methods
        /// <summary>
        /// A method to clone this instance of Farms
        /// </summary>
        /// <returns></returns>
        public Farms Clone()
        {
            var clonedFarms = new Farms();

            // Each farm is cloned and then added through InsertItem, so a clone takes the
            // ParentService of the new collection, which is null.
            this.ForEach(frm => clonedFarms.Add(frm.Clone()));
            return clonedFarms;
        }

        /// <summary>
        /// Override to handle which Store source this configuration comes from
        /// </summary>
        protected override void InsertItem(int index, Farm item)
        {
            // An inserted farm always takes this collection's service, replacing whatever parent
            // it had before.
            item.ParentService = ParentService;
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Override to handle which Store source this configuration comes from
        /// </summary>
        protected override void RemoveItem(int index)
        {
            Farm farmSource = this[index];
            // A removed farm is detached, so it no longer refers to the service it left.
            farmSource.ParentService = null;
            base.RemoveItem(index);
        }

        /// <summary>
        /// Override to handle which Store source this configuration comes from
        /// </summary>
        protected override void SetItem(int index, Farm item)
        {
            // A replacement farm is parented the same way as an insert. The farm it displaces is
            // not detached here.
            item.ParentService = ParentService;
            base.SetItem(index, item);
        }

        /// <summary>
        /// Validate the collection of objects.
        /// </summary>
        /// <exception cref="System.Exception">System.Exception</exception>
        public void Validate()
        {
            // Make sure there are not duplicate server names under the same port number
            foreach (var serverGroup in Items.GroupBy(frm => frm.Port))
            {
                // Duplicates only count within the same port. The same server on two different
                // ports passes validation.
                var port = serverGroup.Key;
                // All farms sharing the port are pooled before the check, so a server listed in
                // two different farms is caught as well as a repeat within one farm. Names are
                // compared case-insensitively.
                var allServers = serverGroup.SelectMany(farm => farm.Servers).ToList();
                var duplicateServers = Servers.GetDuplicateServers(allServers);
                if (duplicateServers.Any())
                {
                    // Only the first duplicate is reported, and validation stops at the first port
                    // that fails.
                    throw new Exception(string.Format("Farms contain duplicate uses of server {0} using port {1}", duplicateServers[0], port));
                }

                // Service URLs are checked the same way, but only after the server names for this
                // port have passed.
                var allServiceUrls = serverGroup.SelectMany(farm => farm.ServiceUrls).ToList();
                var duplicateServiceUrls = ServiceUrls.GetDuplicateServiceUrls(allServiceUrls);

                if (duplicateServiceUrls.Any())
                {
                    throw new Exception(string.Format("Farms contain duplicate uses of serviceUrl {0} using port {1}", duplicateServiceUrls[0], port));
                }
            }
        }
    #endregion
    #region Private fields

        /// <summary>
        /// A reference to the Store service this configuration is associated with
        /// </summary>
        private StoreService parentService;

    #endregion
    }
}
