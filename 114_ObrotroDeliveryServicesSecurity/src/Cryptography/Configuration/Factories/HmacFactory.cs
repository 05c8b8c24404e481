namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories
{
    using System;
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;

    /// <summary>
    /// Creates the HMAC for one named use (for example "samlRelayState" or "logoffTicket") from the
    /// HMAC keys of the cryptographic settings.
    /// </summary>
    public class HmacFactory
    {
        private readonly ICryptographicSettings settings;
        private readonly string name;

        public HmacFactory(ICryptographicSettings settings, string name)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.settings = settings;
            this.name = name;
        }

        /// <summary>
        /// The HMAC bound to the key configured under the name; KeyNotFoundException when none is.
        /// </summary>
        public Hmac CreateHmac()
        {
            IHmacSettings hmacSettings;
            if (settings.HmacSettings == null || !settings.HmacSettings.TryGetValue(name, out hmacSettings))
            {
                throw new KeyNotFoundException(string.Format("No HMAC key is configured for '{0}'", name));
            }

            return new Hmac(hmacSettings);
        }
    }
}
