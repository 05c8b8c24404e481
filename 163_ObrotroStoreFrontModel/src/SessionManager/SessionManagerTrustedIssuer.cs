/*
 * Records a trusted issuer's name, thumbprint and tenant id, with the name fixed at construction.
 * Clone copies all three into a new object. ToString returns the thumbprint, which may be null.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.SessionManager
{
    public class SessionManagerTrustedIssuer
    {
        public string Name { get; private set; }

        public string Thumbprint { get; set; }

        public string TenantId { get; set; }

        public SessionManagerTrustedIssuer(string name)
        {
            Name = name;
        }

        public SessionManagerTrustedIssuer Clone()
        {
            return new SessionManagerTrustedIssuer(Name) { Thumbprint = Thumbprint, TenantId = TenantId };
        }

        public override string ToString()
        {
            return Thumbprint;
        }
    }
}
