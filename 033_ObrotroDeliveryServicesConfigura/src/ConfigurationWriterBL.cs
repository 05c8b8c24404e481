/*
 * Applies configuration changes in two ways. Some operations build a PowerShell command, register
 * the modules it needs on a new runner factory and run it. Feature instance creation and data
 * updates instead go straight through the framework controller obtained from DSRegistry. The admin
 * cmdlets folder is held in a static field, which a constructor can set and which is otherwise
 * filled lazily from the registry install directory. Most operations close DSRegistry when they
 * finish, and the instance methods also close it before getting it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell
{
    public class ConfigurationWriterBL : IConfigurationWriterBL
    {
        private static readonly Tracer Tracer = ConfigurationReplicationPowerShellTracer.Tracer;
        /// <summary>
        /// Static, so a path given to the second constructor is then used by every instance,
        /// including ones built with the parameterless constructor.
        /// </summary>
        private static string adminConsoleCmdletsPath;

        public ConfigurationWriterBL()
        {
        }

        private static string AdminConsoleCmdletsPath
        {
            get
            {
                // Filled only while empty, from the install directory in the registry; an
                // InstallDir of D:\App gives D:\App\Management\Cmdlets.
                if (string.IsNullOrEmpty(adminConsoleCmdletsPath))
                {
                    adminConsoleCmdletsPath = System.IO.Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, "Management\\Cmdlets");
                }
                return adminConsoleCmdletsPath;
            }
        }

        public ConfigurationWriterBL(string consoleCmdletsPath)
        {
            adminConsoleCmdletsPath = consoleCmdletsPath;
        }
        #region IConfigurationWriteBL Interface

        public void RemoveServersFromCluster()
        {
            Tracer.WriteVerbose("ConfigurationWriterBL: RemoveServersFromCluster");
            

            var cmd = new RemoveServerFromCluster();
            var commandRunnerFactory = new CommandRunnerFactory();
            // All four modules are registered on the factory before Create is called, matching the
            // order used by every operation in this class.
            commandRunnerFactory.RegisterModule(new UtilsModule(commandRunnerFactory, AdminConsoleCmdletsPath));
            commandRunnerFactory.RegisterModule(new ClusterConfigurationModule(commandRunnerFactory, AdminConsoleCmdletsPath));
            commandRunnerFactory.RegisterModule(new ConfigurationReplicationAdminModule(commandRunnerFactory, AdminConsoleCmdletsPath));
            commandRunnerFactory.RegisterModule(new ConfigurationReplicationModule(commandRunnerFactory));
            var commandRunner = commandRunnerFactory.Create(true);
            commandRunner.RunCommand(cmd);

            DSRegistry.Close();
             
            Tracer.WriteVerbose("ConfigurationWriterBL: RemoveServersFromCluster Complete");
        }

        public void InstallFeatureClasses(string[] featurePackages)
        {
            Tracer.WriteVerbose("ConfigurationWriterBL: InstallFeatures");

            // One factory is shared by every package in the loop.
            var commandRunnerFactory = new CommandRunnerFactory();

            // Each package gets its own Install-DSFeatureClasses run, so a package that throws
            // stops the loop with the earlier packages already installed; an empty array runs
            // nothing.
            foreach (var package in featurePackages)
            {
                Tracer.WriteInformation("ConfigurationWriterBL: InstallFeatureClasses package {0}", package);
                var cmd = new InstallFeatureClasses(new[] { package} );

                commandRunnerFactory.RegisterModule(new ConfigurationReplicationModule(commandRunnerFactory ));
                var commandRunner = commandRunnerFactory.Create(true);
                commandRunner.RunCommand(cmd);
                // The registry is closed after each package, not only at the end.
                DSRegistry.Close();
            }

            Tracer.WriteVerbose("ConfigurationWriterBL: InstallFeatureClasses Complete");
        }

        public void RemoveFeatureInstances(Guid[] instances)
        {
            Tracer.WriteVerbose("ConfigurationWriterBL: RemoveFeatureInstances");

            // This runner is made with Create() and no argument, and the registry is not closed
            // afterward.
            var cmd = new RemoveFeatureInstances(instances);

            var commandRunnerFactory = new CommandRunnerFactory();
            commandRunnerFactory.RegisterModule(new ConfigurationReplicationModule(commandRunnerFactory));
            var commandRunner = commandRunnerFactory.Create();
            commandRunner.RunCommand(cmd);

            Tracer.WriteVerbose("ConfigurationWriterBL: RemoveFeatureInstances Complete");
        }

        public void AddFeatureInstance(FeatureInstanceInfo instance, FeatureClassInfo featureClass)
        {
            Tracer.WriteVerbose("ConfigurationWriterBL: AddFeatureInstance");

            // The single instance is wrapped in one-element lists and sent through the batch path,
            // so it gets the same app pool handling and error logging.
            AddFeatureInstances(new List<FeatureInstanceInfo>{instance}, new List<FeatureClassInfo>{featureClass});
            Tracer.WriteVerbose("ConfigurationWriterBL: AddFeatureInstance Complete");
        }

        /// <summary>
        /// Instances are created in list order, and each class is found through the controller by
        /// the instance's ClassType.
        /// </summary>
        public void AddFeatureInstances(List<FeatureInstanceInfo> instancesToCreate, List<FeatureClassInfo> featureClasses)
        {
            var iisManager = IisManagerFactory.Create();
            Tracer.WriteVerbose("ConfigurationWriterBL: AddFeatureInstances");
            foreach (var instance in instancesToCreate)
            {
                try
                {
                    // The registry is closed and fetched again for every instance, so each
                    // creation uses a newly obtained framework controller.
                    DSRegistry.Close();
                    var fc = DSRegistry.GetRegistry().FrameworkController;
                    

                    Tracer.WriteInformation("ConfigurationWriterBL: AddFeatureInstances, instance {0}", instance.ClassType);
                    var foundFeatureClass = fc.GetClass(instance.ClassType);
                    
                    // ReadOnlyData and ParameterData are wrapped as read-only, while Data is
                    // passed as it is.
                    var propertiesData = new InstanceProperties(instance.Data,
                                                                new ReadOnlyDictionary<string, string>(instance.ReadOnlyData),
                                                                new ReadOnlyDictionary<string, string>(instance.ParameterData));

                    string appPoolName;
                    // An ApplicationPool entry in Data makes sure that pool exists before the
                    // instance is created; with no such key, no IIS work is done.
                    if (instance.Data.TryGetValue("ApplicationPool", out appPoolName))
                    {
                        if (iisManager.FindAppPool(appPoolName) == null)
                        {
                            Tracer.WriteVerbose("ConfigurationWriterBL: AddFeatureInstances Creating Application Pool: {0}", appPoolName);
                            // The second argument is built from the pool name, so Pool1 gives IIS
                            // APPPOOL\Pool1.
                            iisManager.CreateAppPool(appPoolName, string.Format(@"IIS APPPOOL\{0}", appPoolName), null);
                            Tracer.WriteVerbose("ConfigurationWriterBL: AddFeatureInstances Created Application Pool: {0}", appPoolName);
                        }
                        else
                        {
                            Tracer.WriteVerbose("ConfigurationWriterBL: AddFeatureInstances Application Pool: {0} already exists", appPoolName);
                        }
                    }

                    Tracer.WriteVerbose("ConfigurationWriterBL: AddFeatureInstances CreateInstance: {0}, {1}", instance.Id, foundFeatureClass.Name);
                    // An empty ParentInstance id means no parent and passes null; otherwise the
                    // parent is looked up by its id, and the new instance keeps the id it was
                    // given.
                    fc.CreateInstance(foundFeatureClass,
                                      instance.ParentInstance != Guid.Empty
                                          ? fc.GetInstance(instance.ParentInstance)
                                          : null, propertiesData, instance.Id);

                    Tracer.WriteVerbose("ConfigurationWriterBL: AddFeatureInstances CreatedInstance: {0}, {1}", instance.Id, foundFeatureClass.Name);    
                }
                catch (Exception ex)
                {
                    // The message is logged and the exception rethrown, so the first failure ends
                    // the batch and any instances already created stay.
                    Tracer.WriteError("ConfigurationWriterBL: AddFeatureInstances: {0}", ex.Message);     
                    throw;
                }
               
            }
            Tracer.WriteVerbose("ConfigurationWriterBL: AddFeatureInstances Complete");

            DSRegistry.Close();
        }

        /// <summary>
        /// Only instances that already exist are changed, and ids that are not found are skipped
        /// without error.
        /// </summary>
        public void UpdateFeatureInstancesData(List<FeatureInstanceInfo> instancesToUpdate)
        {
            Tracer.WriteVerbose("ConfigurationWriterBL: UpdateFeatureInstancesData");

            try
            {
                DSRegistry.Close();
                var fc = DSRegistry.GetRegistry().FrameworkController;
                
                foreach (var inst in instancesToUpdate)
                {
                    var existingInstance = fc.GetInstance(inst.Id);
                    if (existingInstance != null)
                    {
                        Tracer.WriteVerbose("ConfigurationWriterBL: UpdateFeatureInstancesData: {0}, {1}", existingInstance.Id, existingInstance.FeatureClass.Name);  
                        // Values are merged key by key: new keys are added, matching keys are
                        // overwritten and absent keys stay, so {A:1,B:2} updated with {B:3,C:4}
                        // becomes {A:1,B:3,C:4}.
                        inst.Data.ForEach(instData => existingInstance.Data[instData.Key] = instData.Value);
                    }
                }

                // A single Save after all edits writes every change together.
                fc.Save();
                
                Tracer.WriteVerbose("ConfigurationWriterBL: UpdateFeatureInstancesData Complete");
            }
            catch (Exception ex)
            {
                Tracer.WriteError("ConfigurationWriterBL: UpdateFeatureInstancesData: {0}", ex.Message);   
                throw;
            }

            DSRegistry.Close();
        }

        /// <summary>
        /// Copies an instance's id and data into the command data type used for setting instance
        /// properties.
        /// </summary>
        private static SetFeatureInstancePropertiesCmdData GetPropertiesCmdData(FeatureInstanceInfo instanceToUpdate)
        {
            return new SetFeatureInstancePropertiesCmdData
            {
                InstanceId = instanceToUpdate.Id, 
                Data = instanceToUpdate.Data
            };


        }

        #endregion
    }
}
