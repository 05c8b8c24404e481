/*
 * Defines the Dazzle Resources web feature. It queues install and uninstall steps on the
 * WebFeatureDeployer, carries connection settings across an upgrade, and stores the subscription
 * database details in the instance's Data properties. Those details live under four keys:
 * RecordDatabaseData writes them together, GetRecordedDatabaseData reads them back only when all
 * four are non-empty, and AddRetractSteps uses them to queue a DeleteDatabaseStep. Each method
 * that changes Data calls FrameworkController.Save so the change is persisted at once. The upgrade
 * hook also writes ProviderName and NeedsUpdate, and can overwrite the recorded connection string.
 */
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.DazzleResources.Installer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup;
    using Obrotro.DeliveryServices.DazzleResources.Installer.Properties;
    using Obrotro.DeliveryServices.DazzleResources.Installer.Upgrade;
    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Data;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Web.Deployment;
    using Obrotro.DeliveryServices.PowerShell.Command.Runner;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// Feature instance that defines the Dazzle Resources
    /// </summary>
    public class DazzleResourcesFeatureInstance : WebFeatureInstance
    {
        /// <summary>
        /// Name of the local group created on install; the application pool account is added to it
        /// when one is found.
        /// </summary>
        private const string ReadGroup = "ObrotroCWServiceReadUsers";

        /// <summary>
        /// Data keys for the recorded database details. RecordDatabaseData,
        /// ClearRecordedDatabaseData and IsDatabaseDataRecorded treat these four keys as one set.
        /// </summary>
        private const string DatabaseNameKey = "DatabaseName";
        private const string ServerNameKey = "ServerName";
        private const string FolderNameKey = "FolderName";
        private const string ConnectionStringKey = "ConnectionString";

        public DazzleResourcesFeatureInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        /// <summary>
        /// Adds all the deployment steps necessary to install the resource service.
        /// </summary>
        /// <param name="deployer">Web feature deployer</param>
        protected override void AddDeploymentSteps(WebFeatureDeployer deployer)
        {
            // With no deployer, nothing is queued and no error is raised.
            if (deployer == null)
            {
                return;
            }

            //
            // opens the configuration file needed by these steps
            //
            string pathToConfig = FindConfigurationFile();
            // This throws before deployer.Steps is touched, so a missing configuration file leaves
            // the deployer's steps unchanged.
            if (pathToConfig == null)
            {
                throw new Exception(string.Format("Cannot find configuration file for store"));
            }

            // The default steps come first and the feature's own steps are appended after them. A
            // null default list becomes an empty list, so the Add calls below do not fail.
            deployer.Steps = deployer.GetDefaultDeploymentSteps() ?? new List<DeploymentStep>();

            // setup a unique cryptography key
            deployer.Steps.Add(new SetConfigurationAttributeToGuidStep(pathToConfig, "//configuration/obrotro.deliveryservices/resourcesService", "id"));

            //
            // create a local security group to store users that are allowed to view
            // cross web subscription information about the user
            // 
            Trace.WriteLine(string.Format("Adding step to create Local Group: {0} [{1}]", ReadGroup, Resources.CWReadGroupDescription));
            deployer.Steps.Add(new CreateLocalGroupStep(ReadGroup, Resources.CWReadGroupDescription));
            string appPoolAccount = this.GetAppPoolAccount(deployer);
            // A null or empty account skips only the membership step; the group step is still
            // queued ahead of it.
            if (!string.IsNullOrEmpty(appPoolAccount))
            {
                Trace.WriteLine(string.Format("Adding step to add user {0} Local Group: {1}", appPoolAccount, ReadGroup));
                deployer.Steps.Add(new AddBuiltinUsertoLocalGroupStep(appPoolAccount, ReadGroup));
            }

            // setup a unique cryptography keys
            deployer.Steps.Add(new SetConfigurationAttributeToSecureRandomValueStep(pathToConfig, "//configuration/obrotro.deliveryservices/cryptography/hmac/add[@name='logoffTicket']", "key"));
        }
        
        /// <summary>
        /// Adds all the retract steps necessary to uninstall the resource service.
        /// </summary>
        /// <param name="deployer">Web feature deployer</param>
        protected override void AddRetractSteps(WebFeatureDeployer deployer)
        {
            if (deployer != null)
            {
                // This replaces any existing step list, so the database deletion is queued before
                // all the default retract steps.
                deployer.Steps = new List<DeploymentStep>();

                var recordedDatabaseData = this.GetRecordedDatabaseData();
                // The result is null unless all four database values are recorded; in that case no
                // deletion step is queued and only the defaults are added.
                if (recordedDatabaseData != null)
                {
                    deployer.Steps.Add(new DeleteDatabaseStep(recordedDatabaseData));
                }

                foreach (DeploymentStep step in deployer.GetDefaultRetractSteps())
                {
                    deployer.Steps.Add(step);
                }
            }
        }

        /// <summary>
        /// Post deployment method to restore connection strings to the new config files during an upgrade
        /// </summary>
        /// <param name="upgradingFrom">Previous version</param>
        /// <param name="upgradingTo">New version</param>
        /// <param name="properties">Site collected properties</param>
        public override void PostDeployUpdateConfigurationRestore(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties)
        {
            try
            {
                // properties["Configuration"] is expected to map instance ids to the upgraded
                // configuration documents. A value of any other type leaves Data untouched.
                if (properties != null && properties.ContainsKey("Configuration"))
                {
                    Dictionary<Guid, XmlDocument> updatedConfigs = properties["Configuration"] as Dictionary<Guid, XmlDocument>;
                    if (updatedConfigs != null)
                    {
                        // get root instance
                        IFeatureInstance root = this.FrameworkController.GetInstance(this.RootInstance);
                        // Only the root instance's document is read; if the root id has no entry,
                        // nothing is changed or saved.
                        if (updatedConfigs.ContainsKey(root.Id))
                        {
                            XmlDocument doc = updatedConfigs[root.Id];

                            // The entry name in these XPaths matches
                            // Constants.DazzleConnectionName, and an attribute node's InnerText is
                            // the attribute's value.
                            XmlNode connectionString = doc.SelectSingleNode("/configuration/connectionStrings/add[@name='DazzleResources.DataSource']/@connectionString");
                            XmlNode providerName = doc.SelectSingleNode("/configuration/connectionStrings/add[@name='DazzleResources.DataSource']/@providerName");
                            if (connectionString != null && !string.IsNullOrEmpty(connectionString.InnerText))
                            {
                                // This writes the same key that RecordDatabaseData uses, so the
                                // configured connection string replaces the recorded one.
                                this.Data[DazzleResourcesFeatureInstance.ConnectionStringKey] = connectionString.InnerText;
                            }

                            if (providerName != null && !string.IsNullOrEmpty(providerName.InnerText))
                            {
                                this.Data["ProviderName"] = providerName.InnerText;
                            }

                            // NeedsUpdate is set only when both values are present and the flag
                            // was not set before, so a repeated call leaves an existing flag as it
                            // is.
                            if (this.Data.ContainsKey(ConnectionStringKey) &&
                                this.Data.ContainsKey("ProviderName") &&
                                !this.Data.ContainsKey("NeedsUpdate"))
                            {
                                this.Data["NeedsUpdate"] = "true";
                            }
                            else
                            {
                                Trace.WriteLine("Dazzle Resources::PostDeployUpdateConfigurationRestore: at least one of connectionString and providerName were not found. 'NeedsUpdate' property not set.");
                            }

                            // Data is saved whenever the root document was found, even if no value
                            // changed.
                            this.FrameworkController.Save();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                //
                // A non-fatal error. The database minor version update can be skipped if this fails.
                Trace.WriteLine(string.Format("Dazzle Resources::PostDeployUpdateConfigurationRestore:A non fatal error occurred saving the database connection strings for upgrade. {0}", e));
            }

            // The base method runs whether or not the restore above failed, because every
            // exception there is caught and only traced.
            base.PostDeployUpdateConfigurationRestore(upgradingFrom, upgradingTo, properties);
        }
        
        public void RecordDatabaseData(DatabaseData databaseData)
        {
            // A null databaseData throws NullReferenceException here before anything is written.
            // Otherwise all four keys are overwritten and saved at once.
            this.Data[DatabaseNameKey] = databaseData.DatabaseName;
            this.Data[ServerNameKey] = databaseData.ServerName;
            this.Data[FolderNameKey] = databaseData.FolderName;
            this.Data[ConnectionStringKey] = databaseData.ConnectionString;
            this.FrameworkController.Save();
        }

        public void ClearRecordedDatabaseData()
        {
            // Removes every key that IsDatabaseDataRecorded checks, so a later retract queues no
            // database deletion.
            this.Data.Remove(DatabaseNameKey);
            this.Data.Remove(ServerNameKey);
            this.Data.Remove(FolderNameKey);
            this.Data.Remove(ConnectionStringKey);
            this.FrameworkController.Save();
        }
        
        public DatabaseData GetRecordedDatabaseData()
        {
            // Returns null unless every value is non-empty, so a returned DatabaseData always has
            // all four fields set.
            if (IsDatabaseDataRecorded())
            {
                string serverName = this.GetDataValue(ServerNameKey);
                string databaseName = this.GetDataValue(DatabaseNameKey);
                string folderName = this.GetDataValue(FolderNameKey);
                string connectionString = this.GetDataValue(ConnectionStringKey);

                return new DatabaseData(serverName, databaseName, folderName, connectionString);
            }

            return null;
        }

        public bool IsDatabaseDataRecorded()
        {
            return !string.IsNullOrEmpty(GetDataValue(ServerNameKey))
                   && !string.IsNullOrEmpty(GetDataValue(DatabaseNameKey))
                   && !string.IsNullOrEmpty(GetDataValue(FolderNameKey))
                   && !string.IsNullOrEmpty(GetDataValue(ConnectionStringKey));
        }

        private string GetDataValue(string key)
        {
            // ContainsKey is checked first, so an absent key gives null without going to the
            // indexer.
            return !this.Data.ContainsKey(key) ? null : this.Data[key];
        }
    }
}
