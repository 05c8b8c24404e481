namespace Obrotro.DeliveryServices.Features.ClusterManagement.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.StoreFront.Model.Cluster;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Handles the deliveryService.config cluster information element.
    /// </summary>
    public class SectionHandler : ConfigurationSection, IConfigManagementSection
    {
        /// <summary>
        /// Gets or sets the Cluster configuration element.
        /// </summary>
        [ConfigurationProperty("cluster", IsRequired = true)]
        public ClusterElement Cluster
        {
            // "cluster" is required, so a section without this element fails to load instead of
            // returning null here.
            get { return this["cluster"] as ClusterElement; }
            set { this["cluster"] = value; }
        }

        /// <summary>
        /// This is used to set <see cref="ClusterElement"/>.
        /// </summary>
        /// <param name="configurationObject">
        /// ClusterMembers Details.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Throws Argument Null Exception.
        /// </exception>
        /// <exception cref="NullReferenceException">
        /// Throws NullReference Exception.
        /// </exception>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // The input must be the whole ClusterMembers list, not a single member; a single
            // ClusterMember fails this cast.
            var clusterMember = configurationObject as ClusterMembers;
            if (clusterMember == null)
            {
                throw new NullReferenceException("ClusterMembers");
            }

            // Passes the list down to the member collection, which clears and rebuilds it; saving
            // the section is left to the caller.
            this.Cluster.Set(clusterMember);
        }

        /// <summary>
        /// This is used to Get cluster <see cref="ClusterElement"/>.
        /// </summary>
        /// <returns>
        /// Returns ClusterElement.
        /// </returns>
        public IConfigObject Get()
        {
            return this.Cluster.Get();
        }

        /// <summary>
        /// Gets the SectionName.
        /// </summary>
        public string SectionName
        {
            // Returns the name the section was registered under in the config file, not a fixed
            // constant, so it follows whatever name was used on load.
            get { return this.SectionInformation.Name; }
        }
    }
}
