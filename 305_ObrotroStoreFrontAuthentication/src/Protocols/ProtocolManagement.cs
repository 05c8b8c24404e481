/*
 * Manages which authentication protocols are installed on, and enabled for, an authentication
 * service. A protocol is a framework feature class whose "authProtocol" property is true, and its
 * name is the value of its "protocolChoice" property. The public add and remove methods check the
 * requested names against the installed feature classes and turn them into feature classes before
 * calling the overloads that work on classes. Removal deletes the protocol's feature instances,
 * and any dependencies no other protocol needs, under the service's root web application in
 * uninstall order. Changes to enabled state edit the service's protocol choices and then save the
 * service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Authentication.Protocols
{
    public partial class ProtocolManagement : IProtocolManagement
    {
        /// <summary>
        /// Taken from frameworkManagement once, in the constructor.
        /// </summary>
        private readonly IFrameworkController frameworkController;

        private readonly IFrameworkManagement frameworkManagement;

        public ProtocolManagement(IFrameworkManagement frameworkManagement)
        {
            this.frameworkManagement = frameworkManagement;
            frameworkController = frameworkManagement.FrameworkController;
        }

        /// <summary>
        /// Every name is checked before anything changes, so one unknown name throws and leaves all
        /// choices unchanged. For example, ["forms", "x"] against the choices ["Forms"] throws for
        /// "x", and nothing is saved. Names are matched without regard to case by lowering both
        /// sides.
        /// </summary>
        public void SetAuthenticationProtocolEnabledState(AuthenticationService service, List<string> protocols, bool enabled)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            if (protocols == null)
            {
                throw new ArgumentNullException("protocols");
            }
            foreach (
                string missingProtocol in
                    protocols.Where(
                        protocol =>
                        !service.Authentication.ProtocolChoices.Select(prot => prot.Name.ToLower()).Contains(protocol.ToLower())))
            {
                throw new ArgumentException(string.Format("Protocol '{0}' does not exist on authentication service '{1}'", missingProtocol,
                    service.VirtualPath));
            }
            foreach (string protocol in protocols)
            {
                // First cannot fail here because the loop above checked every name. A name given
                // twice is simply set twice.
                service.Authentication.ProtocolChoices.First(prot => prot.Name.ToLower().Equals(protocol.ToLower())).Enabled = enabled;
            }
            service.Save();
        }

        public IEnumerable<string> GetAllAvailableAuthenticationProtocolNames()
        {
            // GetProtocolChoiceName throws if a protocol class has no "protocolChoice" property.
            return GetAllAvailableAuthenticationProtocols().Select(GetProtocolChoiceName);
        }

        public void AddProtocolsToService(AuthenticationService service, List<string> protocols)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            if (protocols == null)
            {
                throw new ArgumentNullException("protocols");
            }
            List<FeatureClass> availableProtocols = GetAllAvailableAuthenticationProtocols().ToList();
            // The set difference ignores case and also removes duplicates. For example, ["Forms",
            // "Kerb", "kerb"] against the installed ["forms"] gives ["Kerb"], and all missing
            // names are reported in one exception.
            List<string> missingProtocols =
                protocols.Except(availableProtocols.Select(GetProtocolChoiceName), StringComparer.OrdinalIgnoreCase).ToList();
            if (missingProtocols.Count > 0)
            {
                throw new Exception(string.Format("Authentication protocols {0} are not installed", missingProtocols.ToArrayString(",")));
            }
            // Filtering the installed classes, rather than mapping the names, keeps the installed
            // classes' order and turns duplicate names into one class.
            List<FeatureClass> availableProtocols2 =
                availableProtocols.Where(prot => protocols.Contains(GetProtocolChoiceName(prot), StringComparer.OrdinalIgnoreCase)).ToList();
            AddProtocolsToService(service, availableProtocols2);
        }

        public void RemoveProtocolsFromService(AuthenticationService service, List<string> protocols)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            if (protocols == null)
            {
                throw new ArgumentNullException("protocols");
            }
            // Removal checks names the same way as AddProtocolsToService, so an installed name the
            // service does not use passes this check.
            List<FeatureClass> availableProtocols = GetAllAvailableAuthenticationProtocols().ToList();
            List<string> missingProtocols =
                protocols.Except(availableProtocols.Select(GetProtocolChoiceName), StringComparer.OrdinalIgnoreCase).ToList();
            if (missingProtocols.Count > 0)
            {
                throw new Exception(string.Format("Authentication protocols {0} are not installed", missingProtocols.ToArrayString(",")));
            }
            // Like the add path, this filters the installed classes, so the removal overload
            // receives each class at most once and in installed order.
            List<FeatureClass> availableProtocols2 =
                availableProtocols.Where(prot => protocols.Contains(GetProtocolChoiceName(prot), StringComparer.OrdinalIgnoreCase)).ToList();
            RemoveProtocolsFromService(service, availableProtocols2);
        }

        public void AddDefaultAuthenticationProtocols(AuthenticationService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            Trace.WriteLine(string.Format("AuthenticationServiceInstaller::AddDefaultAuthenticationProtocols: Service Configured, Virtual Path: {0}, SiteId: {1}", service.VirtualPath, service.SiteId));
            // The list is built once, so the lazy disabledProtocols query below filters a fixed
            // set.
            List<FeatureClass> allProtocols = GetAllAvailableAuthenticationProtocols().ToList();
            IEnumerable<FeatureClass> disabledProtocols = allProtocols.Where(IsAuthenticationProtocolDisabled);
            // Adding must happen first, because the loop below expects each protocol to already
            // exist in ProtocolChoices.
            AddProtocolsToService(service, allProtocols);
            foreach (FeatureClass protocol in disabledProtocols)
            {
                // This name match is case-sensitive, unlike the checks on the public name lists.
                service.Authentication.ProtocolChoices.First(prot => prot.Name.Equals(GetProtocolChoiceName(protocol))).Enabled = false;
            }
            service.Save();
        }

        /// <summary>
        /// Returns null when the root web application has no authentication feature instance.
        /// Otherwise it returns one entry per child instance that carries "protocolChoice". An
        /// entry is null when no service choice matches that name, ignoring case.
        /// </summary>
        public List<AuthenticationProtocolChoice> GetAuthenticationServiceProtocolsInstalled(AuthenticationService service)
        {
            IWebApplicationInstance webApp = GetRootWebApplicationInstance(service);
            List<AuthenticationProtocolChoice> installedProtocols = null;
            IFeatureInstance instance =
                frameworkManagement.FrameworkController.FeatureInstances.FirstOrDefault(
                    inst => inst.ClassType.Equals(FeatureConstants.AuthenticationFeatureType) && inst.ParentInstance == webApp.Id);
            if (instance != null)
            {
                installedProtocols =
                    frameworkManagement.FrameworkController.GetChildInstances(instance).Where(child => child.ReadOnlyData.ContainsKey("protocolChoice"))
                        .Select(
                            prot =>
                            service.Authentication.ProtocolChoices.FirstOrDefault(
                                protChoice => protChoice.Name.Equals(prot.ReadOnlyData["protocolChoice"], StringComparison.OrdinalIgnoreCase))).ToList();
            }
            return installedProtocols;
        }

        /// <summary>
        /// Matches the virtual path with case and the site id exactly, and throws
        /// WebApplicationNotFoundException when nothing matches.
        /// </summary>
        protected IWebApplicationInstance GetRootWebApplicationInstance(IStoreFrontWebService service)
        {
            IWebApplicationInstance serviceInstance =
                frameworkManagement.FrameworkController.FeatureInstances.OfType<IWebApplicationInstance>().FirstOrDefault(
                    webApp => webApp.VirtualPath.Equals(service.VirtualPath) && webApp.SiteId == service.SiteId);
            if (serviceInstance == null)
            {
                throw new WebApplicationNotFoundException(string.Format("Service '{0}' does not exist", service));
            }
            return serviceInstance;
        }

        private void RemoveProtocolsFromService(AuthenticationService service, List<FeatureClass> protocols)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            if (protocols == null)
            {
                throw new ArgumentNullException("protocols");
            }
            // All given classes must be authentication protocols, otherwise nothing is retracted.
            FeatureClass missingProtocol = protocols.FirstOrDefault(prot => !IsAuthenticationProtocol(prot));
            if (missingProtocol != null)
            {
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::RemoveProtocolsFromService: {0} is not an authentication protocol",
                    missingProtocol.Name));
                throw new ArgumentException(string.Format("{0} is not an authentication protocol", missingProtocol.Name));
            }
            List<FeatureClass> retractFeatureClasses = new List<FeatureClass>();
            // Finds the service's authentication feature instance and its root instance, so that
            // only instances under this web application are deleted.
            IFeatureInstance featureInstance = GetAuthenticationFeature(service, FeatureConstants.AuthenticationFeatureType);
            IFeatureInstance webApplicationInstance = frameworkController.GetRootParentInstance(featureInstance);
            // Protocols the service does not currently offer as choices are skipped without an
            // error.
            foreach (FeatureClass protocol in protocols.Where(prot => service.Authentication.ProtocolChoices.Select(protItm => protItm.Name).Contains(GetProtocolChoiceName(prot))))
            {
                retractFeatureClasses.Add(protocol);
                // Collects the dependencies of the other protocol instances in this application,
                // so that a dependency they share is kept.
                List<Guid> dependencyIds =
                    frameworkController.GetDescendentInstances(webApplicationInstance).Where(prot => IsAuthenticationProtocol(prot.FeatureClass) && prot.ClassType != protocol.Type).SelectMany(
                            prot => prot.FeatureClass.ClassDependencies).Select(dep => dep.DependentId).Distinct().ToList();
                // A dependency is retracted only when it is not the authentication feature itself
                // and no other protocol needs it. For example, removing A, which depends on D1 and
                // D2, while B depends on D2, retracts A and D1.
                foreach (
                    Guid dependency in protocol.ClassDependencies.Select(dep => dep.DependentId).Where(
                        dependency => dependency != FeatureConstants.AuthenticationFeatureType && !dependencyIds.Contains(dependency)))
                {
                    // First throws if a dependency id has no feature class in the controller.
                    FeatureClass retractClass = frameworkController.FeatureClasses.First(cls => cls.Type.Equals(dependency));
                    if (!retractFeatureClasses.Contains(retractClass))
                    {
                        retractFeatureClasses.Add(retractClass);
                    }
                }
            }
            // The helper puts the collected classes into the order in which they are uninstalled,
            // and instances are deleted in that order.
            List<Guid> uninstallOrder = FeatureDependencyHelper.GetClassUninstallOrder(frameworkController, retractFeatureClasses.Select(itm => itm.Type))
                .ToList();
            foreach (Guid guid in uninstallOrder)
            {
                // Takes the instance of each class that belongs to this service's root. First
                // throws if there is none.
                IFeatureInstance instance = frameworkController.GetInstancesOfClass(guid).First(inst => inst.RootInstance.Equals(webApplicationInstance.Id));
                Trace.WriteLine(string.Format("AuthenticationServiceInstaller::RemoveProtocolsFromService: Retracting: {0}", instance.FeatureClass.Name));
                frameworkController.DeleteInstance(instance.Id, true);
            }
            // Reloads the service so that its in-memory protocol choices reflect the deleted
            // instances.
            service.Reload();
        }

        private IEnumerable<FeatureClass> GetAllAvailableAuthenticationProtocols()
        {
            return frameworkController.FeatureClasses.Where(IsAuthenticationProtocol);
        }

        /// <summary>
        /// Unlike GetRootWebApplicationInstance, this matches the virtual path without regard to
        /// case. Both First calls throw when no match exists.
        /// </summary>
        private IFeatureInstance GetAuthenticationFeature(AuthenticationService service, Guid classType)
        {
            IWebApplicationInstance authenticationWebFeature =
                frameworkController.GetWebApplicationInstances()
                    .Cast<IWebApplicationInstance>()
                    .First(
                        inst =>
                        inst.VirtualPath.Equals(service.VirtualPath, StringComparison.OrdinalIgnoreCase) && inst.SiteId == service.SiteId);
            IFeatureInstance feature =
                frameworkController.FeatureInstances.First(inst => inst.ClassType == classType && inst.RootInstance == authenticationWebFeature.Id);
            return feature;
        }

        private static string GetProtocolChoiceName(FeatureClass featureClass)
        {
            // Throws if the class has no "protocolChoice" property. The property name match is
            // case-sensitive.
            return featureClass.Properties.First(prop => prop.Name.Equals("protocolChoice")).Value;
        }

        private static bool IsAuthenticationProtocol(FeatureClass featureClass)
        {
            // The value is compared with true.ToString() ignoring case, so "true" and "TRUE" both
            // count.
            return featureClass.Properties.Exists(prop => prop.Name.Equals("authProtocol") && prop.Value.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsAuthenticationProtocolDisabled(FeatureClass featureClass)
        {
            // A protocol is left disabled by default only when "authProtocolDeployDefault" is set
            // to false. If the property is missing, the protocol is treated as enabled.
            return featureClass.Properties.Exists(
                prop => prop.Name.Equals("authProtocolDeployDefault") && prop.Value.Equals(false.ToString(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
