using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
using Obrotro.DeliveryServices.Admin.Stores.Model;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions
{
    /// <summary>
    /// A base class that represents the actionable context for an authentication features
    /// </summary>
    public abstract class AuthenticationExtensionActionBase : AdminConsoleExtensionActionBase
    {
        /// <summary>
        /// The id and display name go straight to the console action base; this class adds only the
        /// feature state that a save step reads.
        /// </summary>
        protected AuthenticationExtensionActionBase(string id, string displayName)
            : base(id, displayName)
        {

        }

        /// <summary>
        /// Whether a feature setting has been modified or not
        /// </summary>
        public bool IsModified { get; set; }
        
        /// <summary>
        /// Whether this feature is enabled or not
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Contains the authentication site summary for the selected Authentication site
        /// </summary>
        public AuthenticationSiteSummary AuthenticationSiteSummary { get; set; }

        /// <summary>
        /// Contains the list of stores using the selected Authentication site
        /// </summary>
        public List<StoreSiteSummary> StoresUsingAuth { get; set; }

        /// <summary>
        /// Provides the implementation of saving the changes made to the feature
        /// </summary>
        public virtual void SaveChanges()
        {
        }

        /// <summary>
        /// Whether or not the feature has a description or not
        /// </summary>
        public bool HasDescription
        {
            // Description comes from the base action, so a null or empty value reports no
            // description and both cases are treated alike.
            get { return !string.IsNullOrEmpty(Description); }
        }
    }
}
