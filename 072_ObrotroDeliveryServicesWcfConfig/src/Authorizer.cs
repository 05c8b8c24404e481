/*
 * Decides which configured role an endpoint demands and checks callers against it. A constructor
 * first confirms that the chosen role can be checked under the endpoint's authentication mode. It
 * then stores the role name and the endpoint's authorization manager. Demand later passes that
 * role and the current caller's claim sets to the manager. The one-argument constructor takes the
 * first configured role, but leaves both properties null when authentication is off or no roles
 * exist, so Demand then does nothing. The two-argument constructor throws in those same cases
 * instead.
 */
using System;
using System.ServiceModel;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Properties;
using System.Configuration;
using System.Linq;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    public class Authorizer
    {
        public string Role { get; private set; }

        public IAuthorizationManager AuthorizationManager { get; private set; }

        /// <summary>
        /// Demand must run inside a WCF operation that has a security context, because it reads
        /// ServiceSecurityContext.Current for both the caller's name and its claim sets.
        /// </summary>
        public void Demand()
        {
            // A null manager means the one-argument constructor found authentication off or no
            // roles, so there is no role to check.
            if (AuthorizationManager != null)
            {
                if (WcfConfigurationTracer.Tracer.TraceVerbose)
                {
                    WcfConfigurationTracer.Tracer.WriteVerbose("Authorizer::Demand: Demand role {0} of {1}", Role, ServiceSecurityContext.Current.PrimaryIdentity.Name);
                }
                // The manager gets the caller's claim sets, not its identity name, and decides
                // from them whether the role is held.
                AuthorizationManager.DemandRole(Role, ServiceSecurityContext.Current.AuthorizationContext.ClaimSets);
            }
        }

        /// <param name="endpoint"> </param>
        public Authorizer(IEndpoint endpoint)
        {
            if (endpoint == null)
            {
                WcfConfigurationTracer.Tracer.WriteError("No endpoint was specified for the Authorizer constructor.");
                throw new ArgumentNullException("endpoint");
            }
            // Both conditions must hold for a role to be chosen; otherwise Role and
            // AuthorizationManager stay null.
            if (endpoint.AuthenticationSettings.Mode != AuthenticationMode.none &&
                endpoint.AuthorizationManager.Roles.Count > 0)
            {
                // Only the first role in the list is validated and used; this constructor ignores
                // any later roles.
                ValidateRoleDefinition(endpoint.AuthenticationSettings.Mode, endpoint.AuthorizationManager.Roles[0]);

                Role = endpoint.AuthorizationManager.Roles[0].Name; //default to first
                AuthorizationManager = endpoint.AuthorizationManager;

                WcfConfigurationTracer.Tracer.WriteVerbose("Using role: {0} to authorize endpoint: {1}", Role, endpoint.Uri);
            }
        }

        /// <param name="endpoint"> </param>
        /// <param name="role"> </param>
        public Authorizer(IEndpoint endpoint, string role)
        {
            if (endpoint == null)
            {
                WcfConfigurationTracer.Tracer.WriteError("No endpoint was specified for the Authorizer constructor.");
                throw new ArgumentNullException("endpoint");
            }
            if (string.IsNullOrEmpty(role))
            {
                WcfConfigurationTracer.Tracer.WriteError("No role was specified for the Authorizer constructor.");
                throw new ArgumentNullException("role");
            }
            // Demanding a role needs an authenticated caller, so an endpoint with authentication
            // off is rejected before any role lookup.
            if (endpoint.AuthenticationSettings.Mode == AuthenticationMode.none)
            {
                WcfConfigurationTracer.Tracer.WriteError("The endpoint has security=none, which is not allowed when a role ({0}) has been demanded", role);
                throw new ConfigurationErrorsException(string.Format(Resources.SecurityNoneNotAllowedFormat, role));
            }
            // An empty role list is reported with the same role-not-found message as a name that
            // is missing from the list.
            if (endpoint.AuthorizationManager.Roles.Count == 0)
            {
                WcfConfigurationTracer.Tracer.WriteError("The  role: {0} was not found in the authorization settings", role);
                throw new ConfigurationErrorsException(string.Format(Resources.RoleNotFoundFormat, role));
            }
            // string.Compare with two arguments is case-sensitive, so a demanded role "Admin" does
            // not match a definition named "admin".
            var roleDefinition = endpoint.AuthorizationManager.Roles.FirstOrDefault(r => string.Compare(role, r.Name) == 0);
            if (roleDefinition == null)
            {
                WcfConfigurationTracer.Tracer.WriteError("The  role: {0} was not found in the authorization settings", role);
                throw new ConfigurationErrorsException(string.Format(Resources.RoleNotFoundFormat, role));

            }
            ValidateRoleDefinition(endpoint.AuthenticationSettings.Mode, roleDefinition);

            Role = role;
            AuthorizationManager = endpoint.AuthorizationManager;
        }

        /// <summary>
        /// Checks that the role carries the data its authentication mode matches on. Mode none
        /// needs nothing, windows needs a Windows group SID, and every other mode needs at least
        /// one certificate thumbprint.
        /// </summary>
        private static void ValidateRoleDefinition(AuthenticationMode authenticationMode, IRoleDefinition roleDefinition)
        {
            if (authenticationMode == AuthenticationMode.none)
            {
                return;
            }
            if (authenticationMode == AuthenticationMode.windows)
            {
                if (string.IsNullOrEmpty(roleDefinition.WindowsGroupSid))
                {
                    WcfConfigurationTracer.Tracer.WriteError("The  role: {0} does not have a Windows Group associated with it and so cannot be used " +
                                                       "with windows authentication", roleDefinition.Name);
                    throw new ConfigurationErrorsException(string.Format(Resources.CannotAuthorizeWindowsWithoutGroupFormat, roleDefinition.Name));
                }
            }
            else
            {
                // Every mode other than none and windows reaches this branch, so certificate mode
                // is checked here.
                if (roleDefinition.CertificateThumbprints.Count == 0)
                {
                    WcfConfigurationTracer.Tracer.WriteError("The  role: {0} does not have any thumbprints associated it and so cannot be used " +
                                                       "with certificate authentication", roleDefinition.Name);
                    throw new ConfigurationErrorsException(string.Format(Resources.CannotAuthorizeCertificateWithoutThumbprintsFormat, roleDefinition.Name));
                }
            }
        }
    }
}
