/*
 * Describes one authentication method entry. It is keyed by its method name, which a validator
 * limits to a fixed list of names compared without regard to case. Two spellings of the forms SAML
 * name are translated: the stored value is "FormsSaml", Method shows "Forms-Saml", and ParseString
 * returns "FormsSaml".
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class AuthMethodElement : ConfigurationElement
    {
        private const string MethodAttribute = "method";

        [ConfigurationProperty(MethodAttribute, IsRequired = true, IsKey = true, DefaultValue = "ExplicitForms")]
        [AllowedStringsValidator(new[] { "ExplicitForms", "IntegratedWindows", "Certificate", "GallaVik", "Forms-Saml", "FormsSaml", "GenericForms" }, CaseSensitive = false)]
        public string Method
        {
            get
            {
                // The getter also rewrites the stored value, so after one read the element holds
                // "Forms-Saml". The match is case-sensitive, so any other casing passes through
                // unchanged.
                if (this[MethodAttribute].Equals("FormsSaml"))
                {
                    this[MethodAttribute] = "Forms-Saml";
                }
                return this[MethodAttribute] as string;
            }
            set
            {
                if ("Forms-Saml".Equals(value))
                {
                    this[MethodAttribute] = "FormsSaml";
                }
                else
                {
                    this[MethodAttribute] = value;
                }
            }
        }

        public string ParseString
        {
            get
            {
                if (this.Method.Equals("Forms-Saml"))
                {
                    return "FormsSaml";
                }
                return this.Method;
            }
        }
    }
}
