using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Deployment
{
    /// <summary>
    /// Deployer of an MsiFeatureInstanceBase, whose feature class ships a single msi.
    /// </summary>
    public abstract class MsiFeatureDeployerBase : FeatureDeployment
    {
        public IFeatureInstance Instance { get; set; }

        /// <summary>
        /// Full path of the msi among the class's template files.
        /// </summary>
        public string MsiFile
        {
            get
            {
                var templateFiles = Instance.FeatureClass.TemplateFiles;
                var msi = templateFiles.Files.First(file => file.Name.EndsWith(".msi", System.StringComparison.OrdinalIgnoreCase));
                return Path.Combine(Instance.FeatureClass.DirectoryPath, templateFiles.Name, msi.Name);
            }
        }

        /// <summary>
        /// The instance's DeployFolder, or null when it has none.
        /// </summary>
        public string DeployFolder
        {
            get
            {
                string folder;
                return Instance.Data.TryGetValue(ConfigurableFeatureInstanceBase.DeployFolderKey, out folder) ? folder : null;
            }
        }

        public abstract List<DeploymentStep> GetDeploymentSteps();

        public abstract List<DeploymentStep> GetRetractSteps();
    }
}
