using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature
{
    /// <summary>
    /// A feature class as its package's admin\MetaData.xml describes it, and as the framework
    /// stores it once installed. Instances of it are made by the InstanceFactoryType it names.
    /// </summary>
    [Serializable]
    public class FeatureClass
    {
        public FeatureClass()
        {
            Multiplicity = -1;
            ClassDependencies = new List<FeatureDependency>();
            Properties = new List<Property>();
            ActiveDirectoryGroups = new List<GroupDTO>();
            TransformationDefinitions = new List<TransformationDefinitionDTO>();
        }

        [XmlElement("type")]
        public Guid Type { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("version")]
        public string Version { get; set; }

        /// <summary>
        /// Class of the parent instance; Guid.Empty for a root feature.
        /// </summary>
        [XmlElement("parentType")]
        public Guid ParentType { get; set; }

        /// <summary>
        /// Most instances of this class under one parent; negative means no limit.
        /// </summary>
        [XmlElement("multiplicity")]
        public int Multiplicity { get; set; }

        [XmlElement("titleKey")]
        public string TitleKey { get; set; }

        [XmlElement("descriptionKey")]
        public string DescriptionKey { get; set; }

        [XmlElement("localisationPath")]
        public string LocalisationPath { get; set; }

        [XmlElement("instanceFactoryType")]
        public string InstanceFactoryType { get; set; }

        /// <summary>
        /// Assembly holding InstanceFactoryType, relative to the class's directory unless rooted.
        /// </summary>
        [XmlElement("instanceFactoryAssemblyPath")]
        public string InstanceFactoryAssemblyPath { get; set; }

        [XmlElement("powerShellAddCmdlet")]
        public string PowerShellAddCmdlet { get; set; }

        [XmlElement("powerShellSnapin")]
        public string PowerShellSnapin { get; set; }

        [XmlElement("directoryPath")]
        public string DirectoryPath { get; set; }

        [XmlElement("packageFilename")]
        public string PackageFilename { get; set; }

        [XmlArray("classDependencies"), XmlArrayItem("dependency")]
        public List<FeatureDependency> ClassDependencies { get; set; }

        [XmlArray("properties"), XmlArrayItem("property")]
        public List<Property> Properties { get; set; }

        [XmlArray("activeDirectoryGroups"), XmlArrayItem("group")]
        public List<GroupDTO> ActiveDirectoryGroups { get; set; }

        [XmlArray("transformationDefinitions"), XmlArrayItem("transformation")]
        public List<TransformationDefinitionDTO> TransformationDefinitions { get; set; }

        [XmlElement("templateFiles")]
        public FolderDTO TemplateFiles { get; set; }

        [XmlElement("installUtilLibraries")]
        public FolderDTO InstallUtilLibraries { get; set; }

        [XmlElement("gacLibraries")]
        public FolderDTO GacLibraries { get; set; }

        [XmlElement("registerLibraries")]
        public FolderDTO RegisterLibraries { get; set; }

        [XmlElement("powerShellSdkFiles")]
        public FolderDTO PowerShellSdkFiles { get; set; }

        [XmlIgnore]
        public IFrameworkController FrameworkController { get; set; }

        /// <summary>
        /// Creates a new, undeployed instance and joins it to this class's controller.
        /// </summary>
        public IFeatureInstance CreateInstance(IFeatureInstance parent, InstanceProperties data, Guid id)
        {
            IFeatureInstance instance = GetInstanceFactory().CreateNewInstance(this, parent, data, id);
            instance.FrameworkController = FrameworkController;
            return instance;
        }

        /// <summary>
        /// Rebuilds an instance from stored data.
        /// </summary>
        public IFeatureInstance ConstructInstance(Guid id, Guid parent, InstanceProperties properties, bool deployed, List<FeatureDependency> additionalDependencies)
        {
            return GetInstanceFactory().Create(new object[] { id, Type, parent, properties, deployed, additionalDependencies });
        }

        /// <summary>
        /// Runs the installers of the class's install-util libraries, found under installPath, and
        /// creates its local groups.
        /// </summary>
        public void Install(string installPath)
        {
            foreach (GroupDTO group in ActiveDirectoryGroups ?? new List<GroupDTO>())
            {
                Utilities.LocalGroupManager.CreateGroup(group.Name, group.Description, true);
            }

            foreach (string library in GetInstallUtilLibraries(installPath))
            {
                Trace.WriteLine(string.Format("[FeatureClass.Install] Running installers of {0}", library));
                using (var installer = new AssemblyInstaller(library, new string[0]) { UseNewContext = true })
                {
                    var state = new Hashtable();
                    installer.Install(state);
                    installer.Commit(state);
                }
            }
        }

        /// <summary>
        /// Counterpart of Install.
        /// </summary>
        public void Uninstall(string installPath)
        {
            foreach (string library in GetInstallUtilLibraries(installPath))
            {
                Trace.WriteLine(string.Format("[FeatureClass.Uninstall] Running uninstallers of {0}", library));
                using (var installer = new AssemblyInstaller(library, new string[0]) { UseNewContext = true })
                {
                    installer.Uninstall(new Hashtable());
                }
            }

            foreach (GroupDTO group in ActiveDirectoryGroups ?? new List<GroupDTO>())
            {
                Utilities.LocalGroupManager.DeleteGroup(group.Name, true);
            }
        }

        /// <summary>
        /// The install-util libraries of this class that are loaded in this process.
        /// </summary>
        public IList<string> FindLoadedInstallUtilAssemblies()
        {
            var loaded = new List<string>();
            if (InstallUtilLibraries != null)
            {
                InstallUtilLibraries.FindLoadedAssemblies(Path.Combine(DirectoryPath, InstallUtilLibraries.Name), loaded);
            }

            return loaded;
        }

        private List<string> GetInstallUtilLibraries(string installPath)
        {
            return InstallUtilLibraries == null
                ? new List<string>()
                : InstallUtilLibraries.GetFullFileList(Path.Combine(installPath, InstallUtilLibraries.Name));
        }

        private InstanceFactory GetInstanceFactory()
        {
            string assemblyPath = InstanceFactoryAssemblyPath;
            if (!string.IsNullOrEmpty(assemblyPath) && !Path.IsPathRooted(assemblyPath) && !string.IsNullOrEmpty(DirectoryPath))
            {
                assemblyPath = Path.Combine(DirectoryPath, assemblyPath);
            }

            if (string.IsNullOrEmpty(InstanceFactoryType))
            {
                throw new Exceptions.FeatureInstanceFactoryNotFoundException(Name);
            }

            return new InstanceFactory { AssemblyPath = assemblyPath, Typename = InstanceFactoryType };
        }
    }
}
