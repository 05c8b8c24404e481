/*
 * Works out what has to change in the deployed authentication packages. ProcessRecord parses the
 * deployed methods and the available packages, and it marks each authentication package as
 * selected when its ProtocolChoice is one of the required methods. GetProtocolUpdates then
 * compares that selection with what is deployed. It builds lists of authentication features to
 * deploy or retract, web feature dependencies to deploy or retract, and feature classes to
 * install. Those lists are put in order through FeatureDependencyHelper, using the framework
 * controller from DSRegistry. The cmdlet writes the lists as one GetAuthPackagesUpdateResult, and
 * HavePackagesChanged on that result reports whether any list holds an entry.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;

using Obrotro.DeliveryServices.Admin.Authentication.Interfaces.Extensions;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Model.PackagesToDeploy;
using Obrotro.DeliveryServices.Admin.Authentication.Model.Tasks;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.Wing.Interfaces;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Cmdlets
{
    [Cmdlet(VerbsCommon.Get, AuthenticationProtocols, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class GetAuthPackagesUpdate: PSCmdlet
    {
        /// <summary>
        /// Same text the Cmdlet attribute builds from VerbsCommon.Get and the noun constant below,
        /// so callers can invoke the cmdlet by this name.
        /// </summary>
        public static readonly string CommandName = "Get-DSAuthPackagesUpdate";
        private const string AuthenticationProtocols = "DSAuthPackagesUpdate";
        /// <summary>
        /// Has no AllowEmptyCollection, unlike the two parameters below, so PowerShell refuses to
        /// bind an empty collection here.
        /// </summary>
        [Parameter(Mandatory = true)]
        public Collection<PSObject> AvailablePackages
        {
            get;
            set;
        }

        /// <summary>
        /// Matched against each package's ProtocolChoice with the collection's default,
        /// case-sensitive string equality. If it is empty, no package is selected.
        /// </summary>
        [Parameter(Mandatory = true)]
        [AllowEmptyCollection]
        public Collection<string> RequiredMethods
        {
            get;
            set;
        }

        /// <summary>
        /// Parsed by ProtocolsParser into the protocols that are currently deployed. If it is
        /// empty, nothing counts as deployed, so nothing is retracted.
        /// </summary>
        [Parameter(Mandatory = true)]
        [AllowEmptyCollection]
        public Collection<PSObject> DeployedAuthMethods
        {
            get; set;
        }

        protected override void ProcessRecord()
        {
            try
            {
                var deployedPackages = DeployedAuthMethods.ToArray();
                var protocols = ProtocolsParser.Parse(deployedPackages);
                var packages = PackagesParser.Parse(AvailablePackages.ToArray());
                var availPackages = packages.OfType<AuthenticationPackage>().ToList();
                foreach (var authPackage in availPackages)
                {
                    // Overwrites any IsSelected value that came from parsing, so only
                    // RequiredMethods decides the selection.
                    var selected = RequiredMethods.Contains(authPackage.ProtocolChoice);
                    authPackage.IsSelected = selected;
                }
                // This is a non-terminating error, so a result is still written. With nothing
                // selected, that result retracts every deployed package.
                if(!availPackages.Any(package=>package.IsSelected))
                {
                    WriteError(new ErrorRecord(new Exception("No specified authentication methods found"), "", ErrorCategory.InvalidArgument, null));
                }
                // Gets every parsed package, not only the authentication ones, so a dependency can
                // resolve to any available package.
                var results = GetProtocolUpdates(packages, protocols);
                WriteObject(results);
            }
            catch (Exception e)
            {
                // Any failure, such as a malformed GUID or an ordered id with no matching package,
                // ends up here, and then no result is written.
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        /// <summary>
        /// Reads the IsSelected flags set by ProcessRecord. Each authentication package falls into
        /// one of four cases: selected or not, and deployed or not. Only two cases produce work: a
        /// package that is unselected but deployed, and one that is selected but not yet deployed.
        /// </summary>
        private static GetAuthPackagesUpdateResult GetProtocolUpdates(IList<Package> availablePackages, IList<AuthenticationProtocol> protocols)
        {
            var featureClassesToInstall = new List<Package>();
            var authFeaturesToRetract = new List<string>();
            var authFeaturesToDeploy = new List<string>();
            var webFeaturesToRetract = new List<string>();
            var webFeaturesToDeploy = new List<string>();
            var selectedPackages = availablePackages.OfType<AuthenticationPackage>().Where( authPackage=>authPackage.IsSelected).Cast<Package>().ToList();
            var authPackages = availablePackages.OfType<AuthenticationPackage>().ToList();

            foreach (AuthenticationPackage authPackage in authPackages)
            {
                if (!authPackage.IsSelected)
                {
                    // A package counts as deployed when a parsed protocol has exactly the same
                    // FeatureClassId string.
                    var isPackageEnabled = protocols.Any(IsProtocolFeatureClass(authPackage));
                    if(isPackageEnabled)
                    {
                        // The package is deployed, but Unselected check box -- we're removing this package. 
                        authFeaturesToRetract.Add(authPackage.FeatureClassId);
                        // Keeps only the dependencies that no selected package also lists. For
                        // example, if the retracted package depends on A and B and a selected
                        // package depends on B, only A is retracted.
                        var retractWebFeatures = authPackage.Dependencies.Where(HasDependency(selectedPackages));
                        //we want to uninstall any features needed only by the retracted package.
                        webFeaturesToRetract.AddRange(retractWebFeatures);
                    }
                    // An unselected package that is not deployed needs nothing.
                    continue;
                }
                // A selected package that is already deployed is skipped, so its dependencies are
                // not checked again.
                var notAlreadyDeployed = !protocols.Any(IsProtocolFeatureClass(authPackage));
                if (notAlreadyDeployed)
                {
                    // This authpackage is checked & not deployed ==> deploy this and any dependents.
                    authFeaturesToDeploy.Add(authPackage.FeatureClassId);
                    // The class must be installed before its feature can be deployed.
                    if (!authPackage.IsClassInstalled)
                    //This is a new package not already installed - need to install it first
                    {
                        featureClassesToInstall.Add(authPackage);
                    }

                    foreach (var dependency in authPackage.Dependencies)
                    {
                        // This one fixed id is skipped here and is also filtered out in
                        // HasDependency, so this code never deploys or retracts it as a web
                        // feature.
                        if (String.Compare(dependency, "f6187c57-9ed1-4169-9c81-bfd94c9b1123", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            continue;
                        }
                        //if the package needs another package, add it as an
                        //install if it's not already installed
                        var packageToInstall =
                            availablePackages.FirstOrDefault(PackageNotInstalled(dependency));
                        // This is null when the dependency's class is already installed or no
                        // available package has that id. In both cases the dependency is still
                        // queued as a web feature below.
                        if (packageToInstall != null)
                        {
                            // Compares by Name, so a package needed by several selected packages
                            // is installed only once.
                            if (!featureClassesToInstall.Any(fc => fc.Name.Equals(packageToInstall.Name)))
                            {
                                //no need to check if this package depends on another, 
                                //  we already have to use InstallFeatureRecursive to copy files, it will also install dependencies.
                                featureClassesToInstall.Add(packageToInstall);
                            }
                        }
                        //we store GIDs for any types we might want to deploy.
                        if (!webFeaturesToDeploy.Contains(dependency))
                        {
                            webFeaturesToDeploy.Add(dependency);
                        }
                    }                    
                }
            }
            //ALGORITHM END.

            var registry = DSRegistry.GetRegistry().FrameworkController;

            // Create an install order for the feature classes to install.
            var featureGuidsToInstall = featureClassesToInstall.Select(fc => new Guid(fc.FeatureClassId)).ToList();
            // order dependencies correctly for install
            var installOrder = FeatureDependencyHelper.GetClassInstallOrder(registry, featureGuidsToInstall).ToList();
            // Maps each ordered GUID back to its package through the GUID's lowercase, hyphenated
            // text. First throws when no FeatureClassId equals that text exactly.
            featureClassesToInstall = installOrder.Select(guid => availablePackages.First(pkg => pkg.FeatureClassId.Equals(guid.ToString()))).ToList();

            // Create an uninstall/install deployment order for the web features.
            //// The features need to come out in reverse order.
            featureGuidsToInstall = webFeaturesToRetract.Select(guid => new Guid(guid)).ToList();
            // Reuses the install list variable for the retraction GUIDs. Passing them through
            // GetClassUninstallOrder puts dependents before the features they rely on.
            var uninstallOrder = FeatureDependencyHelper.GetClassUninstallOrder(registry, featureGuidsToInstall);
            // Converting back from GUIDs normalises every retracted id to lowercase, hyphenated
            // text.
            webFeaturesToRetract = uninstallOrder.Select(guid => guid.ToString()).ToList();

            var webFeatureGuidsToInstall = webFeaturesToDeploy.Select(guid => new Guid(guid)).ToList();
            // Duplicates were removed above, so each web feature appears once in this install
            // order.
            var webFeatureInstallOrder = FeatureDependencyHelper.GetClassInstallOrder(registry, webFeatureGuidsToInstall).ToList();
            webFeaturesToDeploy = webFeatureInstallOrder.Select(guid => guid.ToString()).ToList();

            var deployment = new GetAuthPackagesUpdateResult
                {
                    AuthFeaturesToDeploy = authFeaturesToDeploy,
                    WebFeaturesToDeploy = webFeaturesToDeploy,
                    FeatureClassesToInstall = featureClassesToInstall.Select(fc => fc.Name).ToList(),
                    AuthFeaturesToRetract = authFeaturesToRetract,
                    WebFeaturesToRetract = webFeaturesToRetract
                };

            return deployment;
        }

        /// <summary>
        /// Builds the filter for retraction. It keeps a dependency only when no package in the
        /// given list needs it and it is not the fixed id that is always skipped.
        /// </summary>
        private static Func<string, bool> HasDependency(IEnumerable<Package> requiredProtocols)
        {
            return dependency => !requiredProtocols.Any(req => req.Dependencies.Contains(dependency)) && String.Compare(dependency, "f6187c57-9ed1-4169-9c81-bfd94c9b1123", StringComparison.OrdinalIgnoreCase) != 0;
        }

        /// <summary>
        /// Matches a package whose feature class id equals the dependency, ignoring case, and whose
        /// class is not yet installed.
        /// </summary>
        private static Func<Package, bool> PackageNotInstalled(string dep)
        {
            return p => String.Compare(p.FeatureClassId, dep, StringComparison.OrdinalIgnoreCase) == 0 && !p.IsClassInstalled;
        }

        /// <summary>
        /// Compares the two ids as exact, case-sensitive strings, unlike the case-insensitive match
        /// in PackageNotInstalled.
        /// </summary>
        private static Func<AuthenticationProtocol, bool> IsProtocolFeatureClass(AuthenticationPackage authPackage)
        {
            return p => p.FeatureClassId == authPackage.FeatureClassId;
        }
    }
    public class GetAuthPackagesUpdateResult
    {
            public bool HavePackagesChanged
            {
                get
                {
                    // Adds up the sizes of all five lists. For example, one retracted
                    // authentication feature and nothing else gives a count of 1, which counts as
                    // a change.
                    int count = this.FeatureClassesToInstall.Count + this.AuthFeaturesToRetract.Count + this.AuthFeaturesToDeploy.Count + this.WebFeaturesToRetract.Count + this.WebFeaturesToDeploy.Count;
                    return count > 0;
                }
            }
            /// <summary>
            /// The lists start empty, and GetProtocolUpdates replaces all five with its computed
            /// lists.
            /// </summary>
            public List<string> AuthFeaturesToRetract = new List<string>();
            public List<string> WebFeaturesToRetract = new List<string>();
            public List<string> FeatureClassesToInstall = new List<string>();
            public List<string> WebFeaturesToDeploy = new List<string>();
            public List<string> AuthFeaturesToDeploy = new List<string>();
    }
}
