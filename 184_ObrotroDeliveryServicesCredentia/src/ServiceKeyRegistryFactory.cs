using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Microsoft.Win32;
using System.Security;

namespace Obrotro.DeliveryServices.CredentialWallet.Cloud
{
    /// <summary>
    /// Factory class for <see cref="ServiceKeyParameters"/> from Windows Registry.
    /// </summary>
    public static class ServiceKeyRegistryFactory
    {
        private const string ObrotroConfigKeyPath = @"SOFTWARE\Obrotro\Config";
        private const string InstanceIdValue = "InstanceId";
        private const string PrivateKeyValue = "PrivateKey";
        private const string ServiceNameValue = "ServiceName";

        /// <summary>
        /// Constructs a <see cref="ServiceKeyParameters"/> instance based on the Windows Registry.
        /// </summary>
        /// <exception cref="SecurityException">Thrown if the registry key cannot be read.</exception>
        public static ServiceKeyParameters Create()
        {
            // Opened read-only on the local machine hive; a missing key yields empty parameters
            // instead of an exception.
            using (var registryKey = Registry.LocalMachine.OpenSubKey(ObrotroConfigKeyPath, false))
            {
                // Each value is cast to string, so a registry value stored with a non-string type
                // throws InvalidCastException; an absent value becomes null.
                return registryKey == null
                    ? new ServiceKeyParameters()
                    : new ServiceKeyParameters
                    {
                        InstanceId = (string)registryKey.GetValue(InstanceIdValue),
                        ServiceName = (string)registryKey.GetValue(ServiceNameValue),
                        SigningKey = (string)registryKey.GetValue(PrivateKeyValue),
                    };
            }
        }
    }
}
