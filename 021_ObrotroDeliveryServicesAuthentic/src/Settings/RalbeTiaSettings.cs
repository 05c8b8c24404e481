/*
 * Holds trusted client settings as a public dictionary, filled by the section with client ids
 * mapped to unprotected passphrases.
 */
#region references

using System.Collections.Generic;

#endregion

namespace Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration.Settings
{
    public class RalbeTiaSettings
    {
        public IDictionary<string, string> TrustedClients;

        /// <summary>
        /// Default Settings
        /// </summary>
        public RalbeTiaSettings()
        {

        }
    }
}
