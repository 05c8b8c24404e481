using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.Security;
using System.Security.Principal;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
using Obrotro.DeliveryServices.Security.Properties;
using Trace=Obrotro.DeliveryServices.Security.Diagnostics.Trace;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Security.Authorization.Abstractions
{
    /// <summary>
    /// Handles role based authorization.
    /// </summary>
    /// <remarks>
    /// Allows setting of roles but in the implementation does not define the roles.
    /// Implements the dispatch logic for windows based roles
    /// </remarks>
    public class AuthorizationManagerBase : IAuthorizationManager
    {
        /// <summary>
        /// Constant representing the "Identity" part of the right used in a claim.
        /// </summary>
        private const string IdentityRight = "http://schemas.xmlsoap.org/ws/2005/05/identity/right/identity";
        /// <summary>
        /// Constant representing the "Possession" part of the right used in a claim.
        /// </summary>
        private const string PossessionRight = "http://schemas.xmlsoap.org/ws/2005/05/identity/right/possessproperty";
        /// <summary>
        /// Constant representing the "Certificate" claim
        /// </summary>
        private const string CertificateClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/thumbprint";
        /// <summary>
        /// Constant representing the "SID" claim.
        /// </summary>
        private const string SidClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid";

        /// <summary>
        /// Default constructor for the Authorization Manager.
        /// </summary>
        /// <param name="roles">The collection of roles.</param>
        public AuthorizationManagerBase(IList<IRoleDefinition> roles)
        {
            // A null role list becomes an empty one, so construction succeeds but DemandRole then
            // denies every caller.
            if (roles == null)
            {
                roles = new List<IRoleDefinition>();
            }
            this.Roles = roles;
        }

        /// <summary>
        /// Static method that throws an exception if the object is null.
        /// </summary>
        /// <param name="authorizationObject">The object to check.</param>
        public static void DemandAuthorizationObject(object authorizationObject)
        {
            if (authorizationObject == null)
            {
                Trace.Tracer.WriteError("Authorization object not present");
                throw new SecurityException(Resources.AuthorizationFailedAccessDenied);
            }
        }

        /// <summary>
        /// Gets the defined roles.
        /// </summary>
        /// <value>
        /// A collection of roles.
        /// </value>
        public IList<IRoleDefinition> Roles { get; protected set; }

        /// <summary>
        /// Demands the specified role, throwing an exception if access is denied.
        /// </summary>
        /// <remarks>
        /// Role lookup is case insensitive.
        /// </remarks>
        /// <param name="roleName">Name of the role.</param>
        /// <param name="claimSets">The identity of the caller.</param>
        public virtual void DemandRole(string roleName, IEnumerable<ClaimSet> claimSets)
        {
            // The checks fail closed: no roles, no role name or no claims all lead to the same
            // access-denied exception.
            if (Roles.Count == 0)
            {
                Trace.Tracer.WriteError("Authorization failed as no roles were defined");
                throw new SecurityException(Resources.AuthorizationFailedAccessDenied);
            }
            if (string.IsNullOrEmpty(roleName))
            {
                Trace.Tracer.WriteError("Authorization failed as no roles name was specified");
                throw new SecurityException(Resources.AuthorizationFailedAccessDenied);
            }
            // Count() walks the whole sequence just to test whether it is empty.
            if (claimSets == null || claimSets.Count() == 0)
            {
                Trace.Tracer.WriteError("Authorization failed as no claims were specified");
                throw new SecurityException(Resources.AuthorizationFailedAccessDenied);
            }
            // Role names match without regard to case; if two roles share a name that differs only
            // in case, the first one in the list wins.
            var matchingRole = Roles.FirstOrDefault(r => string.Compare(r.Name, roleName, ignoreCase: true) == 0);
            if (matchingRole == null)
            {
                Trace.Tracer.WriteError(string.Format("Role: {0} was not defined", roleName));
                throw new SecurityException(Resources.AuthorizationFailedAccessDenied);
            }
            // One matching claim set is enough to grant access; each set is tested as a Windows
            // identity and then as a certificate identity.
            foreach(var claimSet in claimSets)
            {
                if (IsWindowsIdentity(claimSet) && IsInWindowsRole(claimSet, matchingRole))
                {
                    return;
                }
                if (IsCertificateIdentity(claimSet) && IsInCertificateRole(claimSet, matchingRole))
                {
                    return;
                }
            }

            Trace.Tracer.WriteError(string.Format("Access Denied, not a member of Role: {0}", roleName));
            // Only this final denial names the role in the exception message; the earlier failures
            // use the generic access-denied message.
            throw new SecurityException(string.Format(Resources.AuthorizationFailedForRoleFormat, roleName));
        }

        /// <summary>
        /// Finds the certificate or Sid claim.
        /// </summary>
        /// <param name="claims">The claims.</param>
        /// <returns>The identity claim, or null if there is none.</returns>
        private static Claim FindIdentityClaim(ClaimSet claims)
        {
            // The first identity-right claim in the set decides what kind of caller this is.
            return claims.FirstOrDefault(c => c.Right == IdentityRight);
        }

        /// <summary>
        /// Examines claims to determine authentication type.
        /// </summary>
        /// <param name="claims">The claims to examine</param>
        /// <returns>bool.  true if the identity was validated with a certificate, false otherwise.</returns>
        /// <exception cref="System.ArgumentNullException">If claims is null.</exception>
        private static bool IsCertificateIdentity(ClaimSet claims)
        {
            Claim identityRight = FindIdentityClaim(claims);
            if (identityRight == null)
            {
                return false;
            }

            // An identity claim of any other type is neither a certificate nor a Windows identity,
            // so neither role check is applied to it.
            return identityRight.ClaimType == CertificateClaimType;
        }

        /// <summary>
        /// Examines claims to determine authentication type.
        /// </summary>
        /// <param name="claims">The claims to examine</param>
        /// <returns>bool.  true if the identity was validated with an Windows SID, false otherwise.</returns>
        /// <exception cref="System.ArgumentNullException">If claims is null.</exception>
        private static bool IsWindowsIdentity(ClaimSet claims)
        {
            Claim identityRight = FindIdentityClaim(claims);
            if (identityRight == null)
            {
                return false;
            }

            return identityRight.ClaimType == SidClaimType;
        }

        /// <summary>
        /// Checks the list of security identifiers for the required group.
        /// </summary>
        /// <param name="claims">Collection of claims.</param>
        /// <param name="role">The role.</param>
        /// <returns>True if the group SID is present in the claims.</returns>
        /// <exception cref="System.ArgumentNullException">If claims is null.</exception>
        private static bool IsInWindowsRole(ClaimSet claims, IRoleDefinition role)
        {
            // The claim dump runs only when verbose tracing is on, so the loop costs nothing
            // otherwise.
            if (Trace.Tracer.TraceVerbose)
            {
                Trace.Tracer.WriteVerbose("Do the following claims denote membership of: {0}", role.WindowsGroupSid);
                foreach (Claim claim in claims)
                {
                    Trace.Tracer.WriteVerbose(string.Format("\tClaim Type: {0}", claim.ClaimType));
                    Trace.Tracer.WriteVerbose(string.Format("\tClaim Resource: {0}", claim.Resource));
                    Trace.Tracer.WriteVerbose(string.Format("\tClaim Right: {0}", claim.Right));
                }
            }
            // Group membership shows up as a possess-property claim whose resource, as a string,
            // equals the role's group SID, ignoring case.
            var possessedClaim =
                claims.FirstOrDefault(c =>
                                    string.Compare(c.Right, PossessionRight, ignoreCase: true) == 0 &&
                                    string.Compare(c.Resource.ToString(), role.WindowsGroupSid, ignoreCase: true) == 0);
            return possessedClaim != null;
        }

        /// <summary>
        /// Checks whether the certificate thumbprint in the claims belongs to the role.
        /// </summary>
        /// <param name="claims">Collection of claims.</param>
        /// <param name="role">The role.</param>
        /// <returns>True if the thumbprint of the identity claim is one of the role's certificate thumbprints.</returns>
        /// <exception cref="System.ArgumentNullException">If claims is null.</exception>
        private static bool IsInCertificateRole(ClaimSet claims, IRoleDefinition role)
        {
            // This is the same identity claim that IsCertificateIdentity already found, and its
            // resource is expected to hold the thumbprint as raw bytes.
            var identityClaim = claims.FirstOrDefault(c => c.Right == IdentityRight);
            var claimThumbprint = identityClaim.Resource as byte[];
            // The thumbprint bytes are compared with each of the role's hashed thumbprints from
            // SetThumbprintStrings.
            return role.CertificateThumbprints.Any(t => t.IsEqualTo(claimThumbprint));
        }
    }
}
