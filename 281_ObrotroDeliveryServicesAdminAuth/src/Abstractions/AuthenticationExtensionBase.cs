using System;
using System.Collections.Generic;
using System.Management;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
using Obrotro.DeliveryServices.Admin.Stores.Model;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions
{
    /// <summary>
    /// A Base class that represents a 'feature' class that surfaces the features on the Authentication site.
    /// Every Authentication site feature should inherit from this class.
    /// </summary>
    public abstract class AuthenticationExtensionBase : AdminConsoleExtensionBase
    {
        protected AuthenticationExtensionBase() : base("Authentication")
        {
            // Actions is created once here and its setter is private, so the list is never null
            // and keeps the same identity for the object's lifetime.
            Actions = new List<AuthenticationExtensionActionBase>();
        }

        /// <summary>
        /// Provides an identifier that represents the feature.
        /// </summary>
        public abstract string FeatureClassId { get; }

        /// <summary>
        /// Implemented by any class that wants to surface one or more panes in the admin console.
        /// </summary>
        /// <param name="authenticationSummary">Represents the data display on the panes selected for this site. 
        /// The data structure is up to the actual admin console extension to create and manage. It will also be passed
        /// to the routes and panes as well.</param>
        /// <returns>The list of actions for a specific Admin Console extension.</returns>
        public virtual IList<AuthenticationExtensionActionBase> CreateAuthenticationContextActions(AuthenticationSiteSummary authenticationSummary)
        {
            // The shared Actions list is cleared and returned as the same instance, so any earlier
            // reference sees it empty, and overrides can fill it after calling the base.
            Actions.Clear();
            return Actions;
        }

        /// <summary>
        /// Implemented by any class that wants to surface one or more panes in the admin console.
        /// </summary>
        /// <param name="authenticationSummary">Represents the data display on the panes selected for this site. 
        /// The data structure is up to the actual admin console extension to create and manage. It will also be passed
        /// to the routes and panes as well.</param>
        /// <param name="storesUsingAuth">Represents the data display on the panes selected for this site related to the Authentication service. 
        /// The data structure is up to the actual admin console extension to create and manage. It will also be passed
        /// to the routes and panes as well.</param>
        /// <returns>The list of actions for a specific Admin Console extension.</returns>
        public virtual IList<AuthenticationExtensionActionBase> CreateAuthenticationContextActions(AuthenticationSiteSummary authenticationSummary, List<StoreSiteSummary> storesUsingAuth)
        {
            // By default the stores list is ignored and the call falls back to the summary-only
            // overload; overrides that need the stores must handle them themselves.
            return CreateAuthenticationContextActions(authenticationSummary);
        }

        private AuthenticationSiteSummary authSummary;

        /// <summary>
        /// Contains the authentication site summary for the selected Authentication site
        /// </summary>
        public AuthenticationSiteSummary AuthenticationSiteSummary 
        {
            get { return authSummary; }
            set 
            {
                // The field is stored before the hook runs, so overrides of the change hook read
                // the new value. The hook runs on every assignment, even when the value is the
                // same.
                authSummary = value;
                OnAuthenticationSiteSummaryChanged();
            }
        }

        /// <summary>
        /// Whenenver the "AuthenticationSiteSummary" is changed this method is called
        /// This allows the feature to respond and update it's own states as a result.
        /// </summary>
        protected virtual void OnAuthenticationSiteSummaryChanged()
        {
            
        }

        /// <summary>
        /// Provides the implementation of checking if the machine is a domain member.
        /// </summary>
        public bool IsDomainMember()
        {
            // WMI is queried for this machine's own Win32_ComputerSystem instance, keyed by the
            // local machine name, and the object is disposed when the check ends.
            using (ManagementObject cs = new ManagementObject(string.Format("Win32_ComputerSystem.Name='{0}'", Environment.MachineName)))
            {
                // Get loads the instance so the DomainRole property can be read below; a failed
                // query throws instead of returning false.
                cs.Get();
                // Only roles 0 and 2 count as standalone, so every other role value, including
                // workstation and server members and domain controllers, is treated as domain
                // membership.
                ushort DOMAIN_ROLE_STANDALONE_WORKSTATION = 0;
                ushort DOMAIN_ROLE_STANDALONE_SERVER = 2;
                // DomainRole is read as an unsigned 16-bit value, so the cast matches the
                // property's type.
                ushort role = (ushort)cs["DomainRole"];

                return ((role != DOMAIN_ROLE_STANDALONE_WORKSTATION) && (role != DOMAIN_ROLE_STANDALONE_SERVER));
            }
        }

        /// <summary>
        /// Contains a list of actions that need to be parformed when the features values are saved
        /// </summary>
        public IList<AuthenticationExtensionActionBase> Actions { get; private set; }
    }
}
