/*
 * Drive object for this provider. It keeps the standard drive settings plus a FeatureConfiguration
 * built from the opened configuration, and answers every GetObject path lookup through it.
 */
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    public class ServiceDriveInfo : PSDriveInfo, IDriveWrapper
    {
        private readonly FeatureConfiguration featureConfig;
        
        public ServiceDriveInfo(PSDriveInfo driveInfo, IConfiguration configuration)
            : base(driveInfo)
        {
            featureConfig = new FeatureConfiguration(configuration);
        }

        public IItemWrapper GetObject(string path)
        {
            return featureConfig.GetObject(path);
        }

        /// <summary>
        /// Exposes the inherited PSDriveInfo Root to IDriveWrapper callers.
        /// </summary>
        string IDriveWrapper.Root
        {
            get { return Root; }
        }
    }
}
