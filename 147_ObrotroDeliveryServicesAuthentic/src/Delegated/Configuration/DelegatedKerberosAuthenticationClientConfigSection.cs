using System.Configuration;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration
{
    /// <summary>
    /// Configuration section naming the remote endpoint that sign-on requests are sent to. The
    /// endpoint element must be present.
    /// </summary>
    public class DelegatedKerberosAuthenticationClientConfigSection : ConfigurationSection
    {
        private const string EndpointPropertyName = "clientEndpoint";
        private DelegatedKerberosAuthenticationClientSettings clientSettings = null;

        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual ClientEndpointElement ClientEndpoint
        {
            get
            {
                return (ClientEndpointElement)this[EndpointPropertyName];
            }
            set
            {
                this[EndpointPropertyName] = value;
            }
        }

        /// <summary>
        /// Built on first read and cached. Changing ClientEndpoint later does not alter the
        /// settings already returned.
        /// </summary>
        public DelegatedKerberosAuthenticationClientSettings DelegatedKerberosAuthenticationClientSettings
        {
            get
            {
                return this.clientSettings ?? (this.clientSettings = new DelegatedKerberosAuthenticationClientSettings
                    {
                        Endpoint = this.ClientEndpoint.ClientEndpoint
                    }
                );
            }
        }
    }
}
