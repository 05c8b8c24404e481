/*
 * Reads the service key parameters from HKLM\SOFTWARE\Obrotro\Config, opened read-only. When that
 * key is absent, it returns a ServiceKeyParameters object with none of its properties set.
 */
using Obrotro.CloudServices;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.IdentityService
{
    /// <summary>
    /// Factory to read the service key parameters from the registry
    /// </summary>
    public static class ServiceKeyRegistryFactory
    {
        private const string ObrotroConfigKeyPath = @"SOFTWARE\Obrotro\Config";
        private const string InstanceIdValue = @"InstanceId";
        private const string PrivateKeyValue = @"PrivateKey";
        private const string ServiceNameValue = @"ServiceName";

        public static ServiceKeyParameters Create()
        {
            using (var regKey = Registry.LocalMachine.OpenSubKey(ObrotroConfigKeyPath, false))
            {
                // The PrivateKey value fills SigningKey. Each value is cast to string, so a
                // missing value gives null, while a value of a non-string registry type makes the
                // cast throw InvalidCastException.
                return regKey != null ? 
                    new ServiceKeyParameters
                    {
                        InstanceId = (string) regKey.GetValue(InstanceIdValue),
                        ServiceName = (string) regKey.GetValue(ServiceNameValue),
                        SigningKey = (string) regKey.GetValue(PrivateKeyValue)
                    } : new ServiceKeyParameters();
            }
        }
    }
}
