namespace Obrotro.DeliveryServices.Features.ClusterManagement.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.StoreFront.Model.Cluster;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Cluster element which contains a member element.
    /// </summary>
    public class ClusterElement : ConfigurationElement, IConfigManagement
    {
        /// <summary>
        /// Gets or sets Member Element.
        /// </summary>
        [ConfigurationProperty("members", IsDefaultCollection = true, IsRequired = false)]
        public MemberElementCollection Members
        {
            // The "members" collection is created by the configuration system, so this is not
            // expected to be null once the element is loaded.
            get { return base["members"] as MemberElementCollection; }
            set { base["members"] = value; }
        }

        /// <summary>
        /// Set ClusterElement.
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

            // Only a ClusterMembers list is accepted; any other IConfigObject is rejected rather
            // than partly applied.
            var clusterMember = configurationObject as ClusterMembers;
            if (clusterMember == null)
            {
                throw new NullReferenceException("ClusterMembers");
            }

            // Replaces the whole member list, so members absent from the input are dropped from
            // the section.
            this.Members.Set(clusterMember);
        }

        /// <summary>
        /// Get Cluster Details.
        /// </summary>
        /// <returns>
        /// Returns ClusterElement .
        /// </returns>
        public IConfigObject Get()
        {
            // Builds a fresh ClusterMembers from the stored elements; changing the result does not
            // change the configuration until Set is called.
            return this.Members.Get();
        }
    }
}
