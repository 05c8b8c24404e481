using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Resources;
using Obrotro.StoreFrontConfiguration.Providers;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A class that represents the settings relating to individual instances of Access Conditions
    /// </summary>
    public class AccessConditionsTrustSettings : IConfigObject
    {
        /// <summary>
        /// Gets or sets the validity period of the Access Conditions header
        /// </summary>
        public int HeaderValidityPeriod
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Access Conditions trusts
        /// </summary>
        public AccessConditionsTrusts AccessConditionsTrusts
        {
            get;
            set;
        }

        /// <summary>
        /// Default an instance
        /// </summary>
        public AccessConditionsTrustSettings()
        {
            // The header validity period defaults to 300, and the trusts list defaults to an empty
            // one.
            HeaderValidityPeriod = 300;
            AccessConditionsTrusts = new AccessConditionsTrusts();
        }

        /// <summary>
        /// Clone an instance
        /// </summary>
        /// <returns>copy of this instance</returns>
        public AccessConditionsTrustSettings Clone()
        {
            var clone = new AccessConditionsTrustSettings();
            // The trusts are cloned rather than shared, so editing them on the copy does not
            // affect this instance.
            clone.AccessConditionsTrusts = this.AccessConditionsTrusts.Clone();
            clone.HeaderValidityPeriod = this.HeaderValidityPeriod;
            return clone;
        }
    }
}
