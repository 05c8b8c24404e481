using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Text;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;

namespace Framework.Tests.DeliveryServicesFramework
{
    /// <summary>
    /// The framework controller as a host's storage joins it (the file-based one comes with a later
    /// part): storage calls are only counted.
    /// </summary>
    internal sealed class MemoryFrameworkController : FrameworkControllerBase
    {
        public int Saves { get; private set; }

        public override void Load() { }

        public override void Save() { Saves++; }

        protected override void CreateInStorage(FeatureClass featureClass) { }

        protected override void DeleteFromStorage(FeatureClass featureClass) { }

        protected override void CreateInStorage(IFeatureInstance instance) { }

        protected override void DeleteFromStorage(IFeatureInstance instance) { }
    }

    /// <summary>
    /// A feature instance as a feature package's factory type makes it; records deploy order.
    /// </summary>
    public class RecordingInstance : FeatureInstanceBase
    {
        public static readonly List<Guid> Retracted = new List<Guid>();

        public RecordingInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        public override void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            IsDeployed = true;
        }

        public override void Retract(bool isUpgrade)
        {
            lock (Retracted)
            {
                Retracted.Add(Id);
            }

            IsDeployed = false;
        }
    }

    /// <summary>
    /// A temporary install folder registered as the process's DSRegistry, with its controller.
    /// </summary>
    internal sealed class FrameworkFixture : IDisposable
    {
        public FrameworkFixture()
        {
            InstallDir = Path.Combine(Path.GetTempPath(), "dsfw-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(InstallDir);
            Controller = new MemoryFrameworkController();
            DSRegistry.SetRegistry(new DSRegistry { FrameworkController = Controller, Path = new DSPath(InstallDir) });
        }

        public string InstallDir { get; private set; }

        public MemoryFrameworkController Controller { get; private set; }

        public FeatureClass AddClass(string name, Guid parentType = default(Guid), int multiplicity = -1, params FeatureDependency[] dependencies)
        {
            var featureClass = NewClass(name, parentType, multiplicity, dependencies);
            featureClass.DirectoryPath = Path.Combine(InstallDir, name);
            Controller.AddClass(featureClass);
            return featureClass;
        }

        public IFeatureInstance Create(FeatureClass featureClass, IFeatureInstance parent = null, string tenant = null)
        {
            var readOnly = new Dictionary<string, string> { { "Name", featureClass.Name + Guid.NewGuid() } };
            if (tenant != null)
            {
                readOnly["Tenant"] = tenant;
            }

            return Controller.CreateInstance(featureClass, parent,
                new InstanceProperties(new Dictionary<string, string>(), new Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary<string, string>(readOnly)));
        }

        public static FeatureClass NewClass(string name, Guid parentType = default(Guid), int multiplicity = -1, params FeatureDependency[] dependencies)
        {
            return new FeatureClass
            {
                Type = Guid.NewGuid(),
                Name = name,
                ParentType = parentType,
                Multiplicity = multiplicity,
                InstanceFactoryType = typeof(RecordingInstance).AssemblyQualifiedName,
                ClassDependencies = new List<FeatureDependency>(dependencies)
            };
        }

        /// <summary>
        /// A feature package: admin\MetaData.xml describing the class, one template file, and
        /// the given package keywords.
        /// </summary>
        public string WritePackage(string name, Guid type, string extraMetadata = "", string keywords = null)
        {
            string packagePath = Path.Combine(InstallDir, name + ".zip");
            string metadata =
                "<feature-metadata xmlns=\"http://obrotro.com/delivery-services/1-0/feature/metadata\"><featureClass>" +
                "<type>" + type + "</type><name>" + name + "</name>" +
                "<instanceFactoryType>" + typeof(RecordingInstance).AssemblyQualifiedName + "</instanceFactoryType>" +
                extraMetadata + "</featureClass></feature-metadata>";
            using (Package package = Package.Open(packagePath, FileMode.Create))
            {
                package.PackageProperties.Identifier = type.ToString();
                package.PackageProperties.Keywords = keywords;
                AddPart(package, "/admin/MetaData.xml", metadata);
                AddPart(package, "/Template/web.config", "<configuration />");
            }

            return packagePath;
        }

        private static void AddPart(Package package, string uri, string content)
        {
            PackagePart part = package.CreatePart(new Uri(uri, UriKind.Relative), "text/xml");
            byte[] bytes = Encoding.UTF8.GetBytes(content);
            using (Stream stream = part.GetStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public void Dispose()
        {
            DSRegistry.Close();
            try
            {
                Directory.Delete(InstallDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
