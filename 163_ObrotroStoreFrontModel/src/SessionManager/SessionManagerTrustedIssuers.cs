/*
 * List of trusted issuers whose Clone adds a separate copy of each issuer, in order. Changing a
 * copy's thumbprint or tenant id leaves the original untouched.
 */
using System.Collections.Generic;

namespace Obrotro.StoreFront.Model.SessionManager
{
    public class SessionManagerTrustedIssuers : List<SessionManagerTrustedIssuer>
    {
        public SessionManagerTrustedIssuers Clone()
        {
            SessionManagerTrustedIssuers clonedTrustedIssuers = new SessionManagerTrustedIssuers();
            ForEach((trustedIssuer) => { clonedTrustedIssuers.Add(trustedIssuer.Clone()); });

            return clonedTrustedIssuers;
        }
    }
}
