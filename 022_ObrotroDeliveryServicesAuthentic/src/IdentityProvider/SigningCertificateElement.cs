/*
 * Defines one signing-certificate configuration element with two required string attributes, a
 * thumbprint and a subject.
 */
namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider
{
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Helpers;

    public class SigningCertificateElement : ConfigurationElement
    {
        /// <summary>
        /// Allows only letters, digits, '+', '/' and '='; the '+' quantifier makes an empty string
        /// fail.
        /// </summary>
        public const string ThumbprintRegEx = @"^[0-9a-zA-Z\+/=]+$";

        private const string ThumbprintPropertyName = "thumbprint";
        private const string SubjectPropertyName = "subject";

        /// <summary>
        /// IsKey marks the thumbprint as the element's key; the default "0" matches the pattern
        /// above.
        /// </summary>
        [ConfigurationProperty(ThumbprintPropertyName, IsRequired = true, IsKey = true, DefaultValue = "0")] 
        [RegexStringValidator(ThumbprintRegEx)]
        public string Thumbprint
        {
            get { return this[ThumbprintPropertyName] as string; }
            set { this[ThumbprintPropertyName] = value; }
        }

        [ConfigurationProperty(SubjectPropertyName, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Subject
        {
            get { return this[SubjectPropertyName] as string; }
            set { this[SubjectPropertyName] = value; }
        }
    }
}
