/*
 * Wraps a Windows audit rule for a token so its rights can be handled as TokenRights: the
 * constructor casts them to the int mask the base AuditRule stores, with inheritance off and no
 * propagation.
 */
using System.Security.AccessControl;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Security.Native
{
    /// <summary>
    /// TokenAuditRule Class
    /// </summary>
    public class TokenAuditRule : AuditRule
    {
        /// <summary>
        /// TokenAuditRule constructor
        /// </summary>
        public TokenAuditRule(IdentityReference identity, TokenRights tokenRights, AuditFlags auditFlags) :

            base(identity, (int)tokenRights, false, InheritanceFlags.None, PropagationFlags.None, auditFlags)
        {
        }

        /// <summary>
        /// TokenRights object
        /// </summary>
        public TokenRights TokenRights
        {
            get
            {
                // Reverses the constructor's cast, so a rule built with a given TokenRights value
                // reports that same value here.
                return (TokenRights)AccessMask;
            }
        }
    }
}
