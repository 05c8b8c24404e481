/*
 * Helpers that find web feature instances by class type and load their current or pre-upgrade XML
 * configuration. Instances are fetched from the framework controller by a fixed class Guid:
 * roaming and authentication take the first match, while stores take all matches. Current configs
 * are read from the configurable instance's ConfigLocation. Original configs are looked for in a
 * per-version backup folder, and the current path is used when no backup copy exists.
 * GetStoreDetails and GetAuthDetails bundle a service's name, base URL and pre-upgrade config for
 * the merge code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade
{
    public static class AccountsUpgradeUtilities
    {
        public static readonly Version VersionWhenAccountsWereAdded = new Version(2,2);
        private static readonly Guid DazzleResourcesClassType = new Guid("5af80ac4-488f-43bb-a162-3cfef90ea5ff");
        private static readonly Guid AuthenticationClassType = new Guid("f6187c57-9ed1-4169-9c81-bfd94c9b1123");
        private static readonly Guid RoamingClassType = new Guid("0807e4e3-dbf1-448b-8ae8-70b12913f7db");

        public static WebFeatureInstance GetRoamingInstance(IFrameworkController frameworkController)
        {
            // Only WebFeatureInstance entries are considered, and FirstOrDefault yields null when
            // none exists.
            return frameworkController.GetInstancesOfClass(RoamingClassType).OfType<WebFeatureInstance>().FirstOrDefault();
        }
        
        public static WebFeatureInstance GetAuthInstance(IFrameworkController frameworkController)
        {
            return frameworkController.GetInstancesOfClass(AuthenticationClassType).OfType<WebFeatureInstance>().FirstOrDefault();
        }

        public static List<WebFeatureInstance> GetStoreInstances(IFrameworkController frameworkController)
        {
            // Gives an empty list, not null, when no store instances are found.
            return frameworkController.GetInstancesOfClass(DazzleResourcesClassType).OfType<WebFeatureInstance>().ToList();
        }

        public static XmlDocument GetCurrentConfig(WebFeatureInstance instance)
        {
            var configFilePath = GetCurrentConfigFilePath(instance);
            var xmlDoc = LoadXmlDocument(configFilePath);
            return xmlDoc;
        }

        /// <summary>
        /// originalConfigFileName, when given, replaces the current config's file name in the
        /// backup lookup.
        /// </summary>
        public static XmlDocument GetOriginalConfig(WebFeatureInstance instance, Version originalVersion, string originalConfigFileName = null)
        {
            var originalConfigFilePath = GetOriginalConfigFilePath(instance, originalVersion, originalConfigFileName);
            var xmlDoc = LoadXmlDocument(originalConfigFilePath);
            return xmlDoc;
        }

        /// <summary>
        /// Name, base URL and service reference come from the configurable instance viewed as a
        /// WebApplicationInstance; OldConfig comes from the backup search with the default file
        /// name rule.
        /// </summary>
        public static StoreDetails GetStoreDetails(WebFeatureInstance storeInstance, Version originalVersion)
        {
            var webApplicationInstance = storeInstance.FindConfigurableInstance() as WebApplicationInstance;
            var storeDetails = new StoreDetails
            {
                Name = webApplicationInstance.ServiceFriendlyName,
                OldConfig = AccountsUpgradeUtilities.LoadXmlDocument(AccountsUpgradeUtilities.GetOriginalConfigFilePath(storeInstance, originalVersion)),
                ServiceBaseUrl = webApplicationInstance.ServiceBaseUrl,
                ServiceRef = webApplicationInstance.ServiceRef
            };
            return storeDetails;
        }
        
        /// <summary>
        /// Builds the same bundle as GetStoreDetails, without ServiceRef.
        /// </summary>
        public static AuthDetails GetAuthDetails(WebFeatureInstance authInstance, Version originalVersion)
        {
            var webApplicationInstance = authInstance.FindConfigurableInstance() as WebApplicationInstance;
            var authDetails = new AuthDetails
            {
                Name = webApplicationInstance.ServiceFriendlyName,
                OldConfig = AccountsUpgradeUtilities.LoadXmlDocument(AccountsUpgradeUtilities.GetOriginalConfigFilePath(authInstance, originalVersion)),
                ServiceBaseUrl = webApplicationInstance.ServiceBaseUrl
            };
            return authDetails;
        }

        public static XmlDocument LoadXmlDocument(string path)
        {
            var xmlDoc = new XmlDocument();
            // XmlDocument.Load throws if the file is missing or not well-formed XML, so callers
            // get an exception rather than an empty document.
            xmlDoc.Load(path);
            return xmlDoc;
        }
        
        private static string GetCurrentConfigFilePath(WebFeatureInstance instance)
        {
            var configurableInstance = instance.FindConfigurableInstance();
            return configurableInstance.ConfigLocation;
        }

        /// <summary>
        /// Example: with previousVersion 2.1 the backup folder is GetInstanceBackupPath("2.1"). If
        /// that folder holds a file with the current config's name, or originalFileName when given,
        /// that backup path is returned; otherwise the current config path is returned.
        /// </summary>
        private static string GetOriginalConfigFilePath(WebFeatureInstance instance, Version previousVersion, string originalFileName = null)
        {
            var toAppend = instance.FindConfigurableInstance() as IFeatureInstance;
            var currentFilePath = String.Empty;
            if (toAppend != null)
            {
                currentFilePath = ((WebApplicationInstance) toAppend).ConfigLocation;
            }
            else
            {
                // When the configurable instance is not an IFeatureInstance, the backup folder is
                // asked of the web feature instance itself and the current path stays empty.
                toAppend = instance;
            }
            var versionedFolder = toAppend.GetInstanceBackupPath(previousVersion.ToString());
            if (IsExistingFolder(versionedFolder))
            {
                // originalFileName takes priority over the current config's file name.
                var file = originalFileName ?? Path.GetFileName(currentFilePath) ?? "web.config";
                var path = Path.Combine(versionedFolder, file);
                if (IsExistingFile(path)) return path;
            }
            // Falling back to the current path means the "original" and current configs are the
            // same file when no backup copy exists.
            return currentFilePath;
        }
        
        private static bool IsExistingFolder(string path)
        {
            return !String.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        private static bool IsExistingFile(string path)
        {
            return !String.IsNullOrEmpty(path) && File.Exists(path);
        }
    }
}
