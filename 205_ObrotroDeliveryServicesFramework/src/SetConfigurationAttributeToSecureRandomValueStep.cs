namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// Sets an attribute of the element that an XPath selects in a configuration file to a new secret:
    /// 64 random bytes from the cryptographic random number generator, Base64 encoded (an HMAC key).
    /// </summary>
    public class SetConfigurationAttributeToSecureRandomValueStep : SetConfigurationAttributeStep
    {
        public SetConfigurationAttributeToSecureRandomValueStep(string configFilePath, string xpath, string attributeName)
            : base(configFilePath, xpath, attributeName, GenerateValue())
        {
        }

        private static string GenerateValue()
        {
            using (var random = new RNGCryptoServiceProvider())
            {
                var bytes = new byte[64];
                random.GetBytes(bytes);
                return Convert.ToBase64String(bytes);
            }
        }
    }
}
