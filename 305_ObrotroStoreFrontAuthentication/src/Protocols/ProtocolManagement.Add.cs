using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.StoreFront.ConfigurationManager.Deployment;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.StoreFront.Authentication.Protocols
{
    public partial class ProtocolManagement
    {
        /// <summary>
        /// Deploys the protocols not yet on the service's web application, with the dependencies it
        /// lacks, in install order, each under its class's parent instance; then reloads the service.
        /// </summary>
        private void AddProtocolsToService(AuthenticationService service, List<FeatureClass> protocols)
        {
            FeatureClass notProtocol = protocols.FirstOrDefault(prot => !IsAuthenticationProtocol(prot));
            if (notProtocol != null)
            {
                throw new ArgumentException(string.Format("{0} is not an authentication protocol", notProtocol.Name));
            }
            IFeatureInstance webApplicationInstance = frameworkController.GetRootParentInstance(GetAuthenticationFeature(service, FeatureConstants.AuthenticationFeatureType));
            List<Guid> deployed = frameworkController.GetDescendentInstances(webApplicationInstance).Select(inst => inst.ClassType).ToList();
            deployed.Add(webApplicationInstance.ClassType);
            List<FeatureClass> deployClasses = new List<FeatureClass>();
            foreach (FeatureClass protocol in protocols.Where(prot => !deployed.Contains(prot.Type)))
            {
                deployClasses.Add(protocol);
                foreach (Guid dependency in protocol.ClassDependencies.Select(dep => dep.DependentId).Where(dep => !deployed.Contains(dep)))
                {
                    FeatureClass dependencyClass = frameworkController.FeatureClasses.First(cls => cls.Type.Equals(dependency));
                    if (!deployClasses.Contains(dependencyClass))
                    {
                        deployClasses.Add(dependencyClass);
                    }
                }
            }
            InstallWebFeatureBase installer = new InstallWebFeatureBase(frameworkManagement, null, null);
            foreach (FeatureClass featureClass in FeatureDependencyHelper.GetClassInstallOrder(deployClasses))
            {
                IFeatureInstance parent = frameworkController.GetDescendentInstances(webApplicationInstance).FirstOrDefault(inst => inst.ClassType == featureClass.ParentType) ?? webApplicationInstance;
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::AddProtocolsToService: Deploying: {0}", featureClass.Name));
                installer.Add(featureClass.Type, parent);
            }
            service.Reload();
        }
    }
}
