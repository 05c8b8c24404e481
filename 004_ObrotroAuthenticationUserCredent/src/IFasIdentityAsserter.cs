using System.Collections.Generic;
using System.Security.Principal;

namespace Obrotro.Authentication.UserCredentialServices
{
    /// <summary>
    /// A server that identities are asserted to: PrepareIdentity readies a user's security context,
    /// AssertIdentity returns the logon cookie for it.
    /// </summary>
    public interface IFasIdentityAsserter
    {
        string Address { get; }

        void PrepareIdentity(string userPrincipalName, SecurityIdentifier sid, string userRole, string securityContext, string disposition, List<KeyValuePair<string, byte[]>> evidence);

        string AssertIdentity(string userPrincipalName, SecurityIdentifier sid, string userRole, string securityContext, string disposition, List<KeyValuePair<string, byte[]>> evidence);
    }
}
