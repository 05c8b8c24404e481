/*
 * Deploys and retracts a feature that lives inside an IIS web application. Both operations walk up
 * the instance tree to the nearest IWebApplicationInstance and build a WebFeatureDeployer from its
 * site ID, virtual path and physical Path plus this instance's tenant. They fill its steps through
 * the overridable AddDeploymentSteps or AddRetractSteps and execute them. Further helpers let
 * subclasses find the nearest configurable ancestor and its config file, the root of the tree, and
 * the identity the application pool runs as.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using System.ServiceProcess;
using System.Security.Authentication;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Helpers;

namespace Obrotro.DeliveryServices.Framework.Web.Feature.Web
{
    public class WebFeatureInstance : FeatureInstanceBase
    {
        public WebFeatureInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
        : base(id, classType, parent, data, isDeployed, additionalDependencies)
        { }

        #region FeatureInstanceBase overrides

        /// <summary>
        /// Deploy this feature 
        /// </summary>
        /// <param name="parent">Parent feature</param>
        /// <param name="data">WebApplicationInstance data</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification="Failures may occur for reasons other than bad input or programming mistakes, and it is up to the caller to handle such failures")]
        public override void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            try
            {
                Trace.WriteLine("WebFeatureInstance::Deploy called");
                // Deploy starts the search at the parent passed in, while Retract starts at this
                // instance and climbs through ParentInstance ids.
                IWebApplicationInstance webApp = FindWebApplication(parent);

                if (webApp == null)
                {
                    Trace.WriteLine("WebFeatureInstance::Deploy Could not find the web application instance");
                    throw new FeatureInstanceNotFoundException(FrameworkWebLocaliser.ParentWebAppNotFound(this));
                }

                FeatureClass webFeatureClass = FrameworkController.GetClass(ClassType);

                // The cast requires the web application found to also implement
                // IConfigurableFeatureInstance; otherwise an InvalidCastException is raised inside
                // the try and traced.
                WebFeatureDeployer deployer = new WebFeatureDeployer(webFeatureClass, webApp.SiteId, webApp.VirtualPath, ((IConfigurableFeatureInstance)webApp).Path, TenantId);
                // The virtual hook fills deployer.Steps, so it has to run before Execute.
                AddDeploymentSteps(deployer);
                deployer.Execute();

                // Set only when every step succeeded; on failure the flag keeps its previous
                // value.
                IsDeployed = true;
                
                Trace.WriteLine("WebFeatureInstance::Deploy completed");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("WebFeatureInstance:Deploy failed due to exception: {0}", ex));
                throw; //throw intended for caller to handle
            }
        }
        #endregion

        #region FeatureInstanceBase overrides


        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification="Failures may occur for reasons other than bad input or programming mistakes, and it is up to the caller to handle such failures")]
        public override void Retract(bool isUpgrade)
        {
            try
            {
                Trace.WriteLine("WebFeatureInstance::Retract called");
                IWebApplicationInstance webApp = FindWebApplication(this);

                if (webApp == null)
                {
                    Trace.WriteLine("WebFeatureInstance::Retract Could not find the web application instance");
                    throw new FeatureInstanceNotFoundException(FrameworkWebLocaliser.ParentWebAppNotFound(this));
                }                

                FeatureClass webFeatureClass = FrameworkController.GetClass(ClassType);                

                // Built the same way as in Deploy, so deploy and retract address the same site,
                // virtual path and physical directory.
                WebFeatureDeployer deployer = new WebFeatureDeployer(webFeatureClass, webApp.SiteId, webApp.VirtualPath, ((IConfigurableFeatureInstance)webApp).Path, TenantId);
                AddRetractSteps(deployer);
                deployer.Execute();

                IsDeployed = false;
                
                Trace.WriteLine("WebFeatureInstance::Retract completed");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("WebApplicationInstance:Retract failed due to exception: {0}", ex));
                throw;  //throw intended for caller to handle
            }
        }

        #endregion

        public IWebApplicationInstance FindWebApplication()
        {
            return FindWebApplication(this);
        }

        /// <summary>
        /// Default hook used by Deploy: replaces deployer.Steps with the deployer's default
        /// deployment steps, and throws ArgumentNullException for a null deployer. Subclasses
        /// override it to change the steps.
        /// </summary>
        protected virtual void AddDeploymentSteps(WebFeatureDeployer deployer)
        {
            if (deployer == null)
            {
                throw new ArgumentNullException("deployer");
            }

            deployer.Steps = deployer.GetDefaultDeploymentSteps();
        }

        protected virtual void AddRetractSteps(WebFeatureDeployer deployer)
        {
            if (deployer == null)
            {
                throw new ArgumentNullException("deployer");
            }

            deployer.Steps = deployer.GetDefaultRetractSteps();
        }

        /// <summary>
        /// Checks the starting instance itself first, then follows ParentInstance ids through the
        /// controller. The walk ends with null at a root (empty parent GUID) or when the controller
        /// returns no instance. Example: feature F whose parent is web app A returns A; a chain
        /// from F to G to a root with no web app returns null.
        /// </summary>
        protected IWebApplicationInstance FindWebApplication(IFeatureInstance instance)
        {
            IFeatureInstance currentInstance = instance;

            while (currentInstance != null)
            {
                if (currentInstance is IWebApplicationInstance)
                {
                    return currentInstance as IWebApplicationInstance;
                }
                if (currentInstance.ParentInstance.Equals(Guid.Empty))
                {
                    break;
                }
                currentInstance = FrameworkController.GetInstance(currentInstance.ParentInstance);
            }

            return null;
        }

        public IConfigurableFeatureInstance FindConfigurableInstance()
        {
            return FindConfigurableInstance(this);
        }

        /// <summary>
        /// Same walk as FindWebApplication, but it stops at the nearest
        /// IConfigurableFeatureInstance, which can be the starting instance itself.
        /// </summary>
        protected IConfigurableFeatureInstance FindConfigurableInstance(IFeatureInstance instance)
        {
            IFeatureInstance currentInstance = instance;

            while (currentInstance != null)
            {
                if (currentInstance is IConfigurableFeatureInstance)
                {
                    return currentInstance as IConfigurableFeatureInstance;
                }
                if (currentInstance.ParentInstance.Equals(Guid.Empty))
                {
                    break;
                }
                currentInstance = FrameworkController.GetInstance(currentInstance.ParentInstance);
            }

            return null;
        }

        /// <summary>
        /// Config location of the nearest configurable instance, starting from this one, or null
        /// when the chain has none.
        /// </summary>
        protected string FindConfigurationFile()
        {
            IConfigurableFeatureInstance configInstance = FindConfigurableInstance(this);
            if (configInstance != null)
            {
                return configInstance.ConfigLocation;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the deployer has no IIS manager or web application, or when the pool
        /// named by the application is not found.
        /// </summary>
        protected string GetAppPoolAccount(WebFeatureDeployer deployer)
        {
            IIISManager manager = deployer.IisManager;
            IWebApplication webApp = deployer.WebApplication;

            if (manager == null || webApp == null)
            {
                return null;
            }
            IAppPool appPool = manager.FindAppPool(webApp.AppPool);
            if (appPool == null)
            {
                return null;
            }

            if (System.Environment.OSVersion.Version.Major <= 5) //Windows XP/Server 2003
            {
                // On those versions the pool's configured account value is returned as it is.
                return appPool.Account.Value;
            }

            // Otherwise the pool's virtual account name is built from the pool name, so pool
            // "ShopPool" gives "IIS APPPOOL\ShopPool".
            return string.Format("IIS APPPOOL\\{0}", appPool.Name);
        }

        /// <summary>
        /// Recurses through parents until one has an empty ParentInstance and returns that root,
        /// which is the argument itself when it has no parent. Each lookup uses that instance's own
        /// FrameworkController.
        /// </summary>
        protected IFeatureInstance GetParentInstance(IFeatureInstance featureInstance)
        {
            if (featureInstance.ParentInstance == Guid.Empty)
            {
                return featureInstance;
            }

            return this.GetParentInstance(featureInstance.FrameworkController.GetInstance(featureInstance.ParentInstance));
        }

    }
}
