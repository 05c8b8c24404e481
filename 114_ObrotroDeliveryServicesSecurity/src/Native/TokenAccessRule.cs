/*
 * Wraps a Windows access rule for a token so its rights can be handled as TokenRights: the
 * constructor casts them to the int mask the base AccessRule stores, with inheritance off and no
 * propagation.
 */
using System.Security.AccessControl;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Security.Native
{
    /// <summary>
    /// TokenAccessRule class
    /// </summary>
    public class TokenAccessRule : AccessRule
    {
        /// <summary>
        /// TokenAccessRule constructor
        /// </summary>
        public TokenAccessRule(IdentityReference identity, TokenRights tokenRights, AccessControlType aceType)

            : base(identity, (int)tokenRights, false, InheritanceFlags.None, PropagationFlags.None, aceType)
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
