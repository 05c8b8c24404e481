// The suite's own FAS client helpers: a SAML response kept as logon evidence (part 224's SAML forms
// sign-in), so that a FAS server can check the identity provider's assertion later.
using System.Collections.Generic;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Fas
{
    public partial class LogonEvidence
    {
        /// <summary>
        /// The evidence key of a SAML response.
        /// </summary>
        public const string SamlEvidenceKey = "saml";

        /// <summary>
        /// Adds the SAML response (its XML, as UTF-8) under <see cref="SamlEvidenceKey" />.
        /// </summary>
        public void AddSamlEvidence(string samlResponse)
        {
            Add(new KeyValuePair<string, byte[]>(SamlEvidenceKey, Encoding.UTF8.GetBytes(samlResponse)));
        }
    }
}
