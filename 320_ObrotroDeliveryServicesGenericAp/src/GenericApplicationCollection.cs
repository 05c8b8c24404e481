using System;
using System.Configuration;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.Store.Interfaces;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Logging;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
    /// <summary>
    /// Collection of GenericApplication, just a list with some validation. Only allows
    /// instances of the GenericApplication type to be added.
    /// </summary>
    [ConfigurationCollection(typeof (GenericApplicationElement), AddItemName = ApplicationElementName)]
    public class GenericApplicationCollection : ConfigurationElementCollection<string, GenericApplicationElement>, IConfigManagement
    {
        /// <summary>
        /// Each application appears as an &lt;application&gt; element in the XML, as the class
        /// attribute above states.
        /// </summary>
        private const string ApplicationElementName = @"application";

        #region IConfigManagement Members

        /// <summary>
        /// Takes a Generic Applications object and stores it in the configuration.
        /// </summary>
        /// <param name="configurationObject">
        /// A GenericApplications object to be stored in the configuration.
        /// </param>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            GotoApplications gotoApps = configurationObject as GotoApplications;

            if (gotoApps == null)
            {
                throw new NullReferenceException("GotoApplications");
            }

            // Clearing first makes Set a full replacement: applications missing from the model are
            // removed, not kept.
            Clear();

            foreach (var app in gotoApps)
            {
                var element = new GenericApplicationElement();

                // Set throws for an entry of the wrong type, which leaves the collection holding
                // only the entries added before it.
                element.Set(app);
                Add(element);
            }
        }

        /// <summary>
        /// Returns a GenericApplications object describing the Generic Applications configuration.
        /// </summary>
        public IConfigObject Get()
        {
            GotoApplications gotoApps = new GotoApplications();

            // An empty collection yields an empty GotoApplications. The cast holds because
            // GenericApplicationElement.Get always returns a GotoApplication.
            Entries().ForEach(ent => gotoApps.Add((GotoApplication)ent.Get()));

            return gotoApps;
        }
        #endregion
    }
}
