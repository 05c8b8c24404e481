namespace Obrotro.DeliveryServices.Features.ClusterManagement.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.StoreFront.Model.Cluster;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Cluster MemberElementCollection which contains a Collection of member element.
    /// </summary>
    [ConfigurationCollection(typeof(MemberElement), AddItemName = "member")]
    public class MemberElementCollection : ConfigurationElementCollection<string, MemberElement>, IConfigManagement
    {
        /// <summary>
        /// Gets Member Element by key.
        /// </summary>
        /// <param name="key">
        /// Guid Key.
        /// </param>
        public MemberElement this[string key]
        {
            get { return base.BaseGet(key) as MemberElement; }
        }

        /// <summary>
        /// Set MemberElementCollection.
        /// </summary>
        /// <param name="configurationObject">
        /// ClusterMembers detils.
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

            // Requires the full member list; anything else is rejected before the existing entries
            // are cleared.
            var state = configurationObject as ClusterMembers;
            if (state == null)
            {
                throw new NullReferenceException("ClusterMembers");
            }

            // Clearing first makes Set a full replacement, so the stored order and content match
            // the input exactly. If a later member fails validation, the members added so far stay
            // and the rest are lost.
            base.Clear();
            foreach (var member in state)
            {
                var memberelement = new MemberElement();
                memberelement.Set(member);
                // Adding two members with the same hostname clashes on the key, because hostname
                // is the key.
                base.Add(memberelement);
            }
        }

        /// <summary>
        /// Get MemberElementCollection.
        /// </summary>
        /// <returns>
        /// ClusterMembers.
        /// </returns>
        public IConfigObject Get()
        {
            var members = new ClusterMembers();
            // Each entry is cast to ClusterMember, which is what MemberElement.Get returns. An
            // empty collection gives an empty list, not null.
            this.Entries().ToList().ForEach(ent => members.Add((ClusterMember)ent.Get()));
            return members;
        }
    }
}
