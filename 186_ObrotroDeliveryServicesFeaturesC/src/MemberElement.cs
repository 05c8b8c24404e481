namespace Obrotro.DeliveryServices.Features.ClusterManagement.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model.Cluster;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Cluster member element which contains hostname, servername and certificatetumbprint.
    /// </summary>
    public class MemberElement : ConfigurationElement, IConfigManagement
    {
        /// <summary>
        /// Gets or sets the Hostname of the cluster element.
        /// </summary>
        [ConfigurationProperty("hostname", IsRequired = true, IsKey = true, DefaultValue = "localhost")]
        [HostNameValidator]
        public string Hostname
        {
            // Hostname is the collection key, so two members with the same hostname cannot both be
            // stored.
            get { return this["hostname"] as string; }
            set { this["hostname"] = value; }
        }

        /// <summary>
        /// Gets or sets the servername of the cluster element.
        /// </summary>
        [ConfigurationProperty("servername", IsRequired = true, DefaultValue = "server")]
        [MachineNameValidator]
        public string Servername
        {
            get { return this["servername"] as string; }
            set { this["servername"] = value; }
        }

        /// <summary>
        /// Gets or sets the certificate thumbprint of the cluster element.
        /// </summary>
        [ConfigurationProperty("certificateThumbprint", IsRequired = true)]
        public string CertificateThumbprint
        {
            get { return this["certificateThumbprint"] as string; }
            set { this["certificateThumbprint"] = value; }
        }

        /// <summary>
        /// Gets or sets denotes if this store project is live or not.
        /// </summary>
        [ConfigurationProperty("isLive", IsRequired = false, DefaultValue = true)]
        public bool IsLive
        {
            get { return (bool)this["isLive"]; }
            set { this["isLive"] = value; }
        }

        /// <summary>
        /// Sets this element from a cluster member.
        /// </summary>
        /// <param name="configurationObject">
        /// Cluster Member.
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

            // Takes one ClusterMember; passing the ClusterMembers list fails this cast and throws.
            var clusterMember = configurationObject as ClusterMember;
            if (clusterMember == null)
            {
                throw new NullReferenceException("ClusterMember");
            }

            // Each assignment goes through the property's validators, so a bad host or server name
            // throws partway through and leaves earlier fields already changed.
            this.Hostname = clusterMember.Hostname;
            this.Servername = clusterMember.Server;
            this.CertificateThumbprint = clusterMember.CertificateThumbprint;
            // IsLive defaults to true when the attribute is absent, so a member read from a file
            // without "isLive" comes back live.
            this.IsLive = clusterMember.IsLive;
        }

        /// <summary>
        /// Gets a cluster member built from this element.
        /// </summary>
        /// <returns>
        /// ClusterMember.
        /// </returns>
        public IConfigObject Get()
        {
            // Maps Servername back to Server; the attribute and model names differ, so both
            // directions must be changed together.
            return new ClusterMember
            {
                CertificateThumbprint = this.CertificateThumbprint,
                Hostname = this.Hostname,
                Server = this.Servername,
                IsLive = this.IsLive
            };
        }
    }
}
