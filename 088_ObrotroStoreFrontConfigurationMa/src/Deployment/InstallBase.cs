using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using System.Diagnostics;

namespace Obrotro.StoreFront.ConfigurationManager.Deployment
{
    /// <summary>
    /// Common methods used by install classes.
    /// </summary>
    public abstract class InstallBase
    {
        /// <summary>
        /// Both names are read once, when the type is first used, and shared by all instances; the
        /// DNS host name and the machine name can differ.
        /// </summary>
        private static readonly string localHostname = Dns.GetHostName();
        private static readonly string localServername = Environment.MachineName;

        private const string classIdKey = "FeatureClassId";

        public const string ObrotroDeliveryServicesCertificateStore = "Obrotro Delivery Services";

        private const string AddDsBasicFeatureCmd = "Add-DSBasicFeature";
        private const string AddDsWebFeatureCmd = "Add-DSWebFeature";
        private readonly IFrameworkController frameworkController;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallBase" /> class.
        /// </summary>
        /// <param name="certificateManagement">The certificate management.</param>
        /// <param name="securityGroupManagement">The security group management.</param>
        /// <param name="management">The management.</param>
        /// <exception cref="System.ArgumentNullException">management</exception>
        protected InstallBase(IFrameworkManagement management, ICertificateManagement certificateManagement = null, ISecurityGroupManagement securityGroupManagement = null)
        {
            // Checked first because the next step dereferences management to get its
            // FrameworkController.
            if (management == null)
            {
                throw new ArgumentNullException("management");
            }

            frameworkController = management.FrameworkController;
            // Both services are optional and may be null, so derived classes must check before
            // use.
            CertificateManagement = certificateManagement;
            SecurityGroupManagement = securityGroupManagement;

            FrameworkManagement = management;
        }

        /// <summary>
        /// Gets Certificate Management.
        /// </summary>
        protected ICertificateManagement CertificateManagement { get; private set; }

        /// <summary>
        /// Gets Security Group Management.
        /// </summary>
        protected ISecurityGroupManagement SecurityGroupManagement { get; private set; }

        /// <summary>
        /// Gets FrameworkManagement.
        /// </summary>
        protected IFrameworkManagement FrameworkManagement { get; private set; }

        /// <summary>
        /// Local hostname property, initialised at startup
        /// </summary>
        protected string LocalHostname
        {
            get
            {
                return localHostname;
            }
        }

        /// <summary>
        /// Local server name property retrieved from the Environment.MachineName
        /// </summary>
        protected string LocalServername
        {
            get
            {
                return localServername;
            }
        }

        /// <summary>
        /// Gets the files in the folders.
        /// </summary>
        /// <param name="folders">The folders.</param>
        /// <param name="installUtilFiles">The install util file types.</param>
        /// <param name="path">The path.</param>
        private static void GetFiles(FolderDTO folders, List<string> installUtilFiles, string path)
        {
            // Files must be non-null; only Folders is checked. Each file path is prefixed with its
            // parent folder chain.
            installUtilFiles.AddRange(folders.Files.Select(fil => Path.Combine(path, fil.Name)));

            if (folders.Folders == null)
            {
                return;
            }

            foreach (var folder in folders.Folders)
            {
                GetFiles(folder, installUtilFiles, Path.Combine(path, folder.Name));
            }
        }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="featureClass">The feature class.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="data">The data.</param>
        /// <param name="readOnly">ReadOnly parameters to be persisted.</param>
        /// <param name="parameters">Cmdlet Parameters.</param>
        /// <param name="requiredInstanceId">Required InstanceId.</param>
        /// <returns>
        /// The <see cref="IFeatureInstance" />.
        /// </returns>
        /// <exception cref="System.Exception">Unable to determine PowerShell snap-in or cmdlet for feature  + featureClass.Name</exception>
        protected virtual IFeatureInstance CreateInstance(FeatureClass featureClass,
            IFeatureInstance parent,
            Dictionary<string, string> data,
            Dictionary<string, string> readOnly,
            Dictionary<string, string> parameters,
            Guid requiredInstanceId)
        {
            // A feature can only be added when both the snap-in and its add cmdlet are known.
            if (string.IsNullOrEmpty(featureClass.PowerShellSnapin) || string.IsNullOrEmpty(featureClass.PowerShellAddCmdlet))
            {
                throw new Exception(string.Format("Unable to determine PowerShell snap-in or cmdlet for feature {0}", featureClass.Name));
            }

            // Cmdlet names are matched case-insensitively. The caller's parameters dictionary is
            // changed in place, and any FeatureClassId it already holds is kept.
            if (featureClass.PowerShellAddCmdlet.Equals(AddDsBasicFeatureCmd, StringComparison.OrdinalIgnoreCase) ||
                featureClass.PowerShellAddCmdlet.Equals(AddDsWebFeatureCmd, StringComparison.OrdinalIgnoreCase))
            {
                // Add feature class id to cmdlet parameters as it is needed by cmdlet.
                if (!parameters.ContainsKey(classIdKey))
                {
                    parameters.Add(classIdKey, featureClass.Type.ToString());
                }
            }

            Trace.WriteLine(string.Format("InstallBase::CreateInstance: Configuring the cmdlet {0} from snap-in. {1}", featureClass.PowerShellAddCmdlet, featureClass.PowerShellSnapin));

            // The parameters are wrapped read-only only after FeatureClassId is added. Instances
            // are always created under the default tenant.
            return AddFeature.CreateInstance(frameworkController, featureClass, parent, data, readOnly, new ReadOnlyDictionary<string, string>(parameters), requiredInstanceId, FrameworkTenant.DefaultTenantId, featureClass.PowerShellAddCmdlet, featureClass.PowerShellSnapin);
        }

        /// <summary>
        /// Removes the feature instance and classes assoicatiaed with it.
        /// </summary>
        /// <param name="classId">The identifier of the class.</param>
        public virtual void Remove(Guid classId)
        {
            Trace.WriteLine(string.Format("InstallBase::RemovingInstance: Using instance id {0}", classId));
            frameworkController.DeleteInstance(classId, true);
        }

        /// <summary>
        /// Genrates a unique not persisted featureinstance name to be used for default creation.
        /// Needed as we need to specify a random Guid readonly property that cant clash with an existing instance name.
        /// </summary>
        /// <param name="featureClass">The feature class.</param>
        /// <returns>Generated name of instance.</returns>
        protected virtual string GenerateInstanceName(FeatureClass featureClass)
        {
            string generatedName = featureClass.Name;
            // With no existing instances of this class, the class name is returned unchanged.
            var instances = frameworkController.GetInstancesOfClass(featureClass.Type);

            // Check if number of instance of given classtype is zero then snap-in 
            // FrameworkInstanceController will take care of generating unique name.
            if (instances.Count > 0)
            {
                // Suffixes start at 2. For example, if "Store" and "Store2" exist, the result is
                // "Store3". The name is checked against every instance, not just those of this
                // class.
                int counter = 2;

                // Generates an unique intance name for given class
                while (frameworkController.GetInstance(generatedName) != null)
                {
                    generatedName = string.Format("{0}{1}", featureClass.Name, counter++);
                }
            }

            return generatedName;
        }

        /// <summary>
        /// Gets the root web application instance.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <returns>The root web application instance</returns>
        protected IWebApplicationInstance GetRootWebApplicationInstance(IStoreFrontWebService service)
        {
            // First throws InvalidOperationException when no web application matches. Virtual
            // paths are compared case-sensitively.
            return FrameworkManagement.FrameworkController.FeatureInstances.OfType<IWebApplicationInstance>().First(webApp => webApp.VirtualPath.Equals(service.VirtualPath) && webApp.SiteId == service.SiteId);
        }
    }
}
