/*
 * Builds the process-wide Unity container for the cluster service once and fills it with the
 * command runner factory, PowerShell module providers, business-logic classes, proxy factory and
 * service helpers. Callers reach it through the lazily created Instance and call SetupIoC before
 * resolving anything, and later calls only log and return. Several registrations are resolved
 * straight away so their singletons exist before the service controller is registered last.
 */
namespace Obrotro.DeliveryServices.ClusterService.Service
{
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.ClusterService.ClientProxy;
    using Obrotro.DeliveryServices.Admin.Cluster.PowerShell;
    using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.PowerShell.Command.Runner;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;

    using Microsoft.Practices.Unity;

    public class IoCHelper
    {
        /// <summary>
        /// Held for the whole of SetupIoC so concurrent callers cannot both pass the isSetup check
        /// and populate the container twice.
        /// </summary>
        private static readonly object SetupLock = new object();

        private static IoCHelper instance;
        /// <summary>
        /// Set only after the last registration, so if any step throws, the flag stays false and
        /// the next call starts over with a fresh container.
        /// </summary>
        private static bool isSetup;

        public static IoCHelper Instance
        {
            get
            {
                Logger.TraceVerbose("[IoCHelper::Instance] Get");
                // Created on the first get; the instance holds no state of its own, since the lock
                // and flag are static.
                return instance ?? (instance = new IoCHelper());
            }
        }

        /// <summary>
        /// Populate the IoC container.
        /// </summary>
        public void SetupIoC()
        {
            lock (SetupLock)
            {
                if (isSetup)
                {
                    Logger.TraceVerbose("[IoCHelper::SetupIoC] IoC container already populated");
                    return;
                }

                Logger.TraceVerbose("[IoCHelper::SetupIoC] Populating the IoC container");

                IoC.SetContainer(new UnityContainer());

                // Registered with a container-controlled lifetime, so the instance resolved on the
                // next line is the same one every later resolver gets, and setting Folder here
                // configures it for all of them.
                IoC.RegisterType<ICommandRunnerFactory, CommandRunnerFactory>(new ContainerControlledLifetimeManager(), false);
                ICommandRunnerFactory commandRunnerFactory = IoC.Resolve<ICommandRunnerFactory>();
                // The folder comes from the InstallDir value in the administration registry
                // settings, and it must be set before any PowerShell module provider is resolved
                // below.
                commandRunnerFactory.Folder = (string)StoreFrontRegistry.GetAdministrationProperty("InstallDir");

                IoC.RegisterType<IPowerShellModuleProvider, Obrotro.DeliveryServices.Admin.Utils.PowerShell.UtilsPowerShellModule>("UtilsModule", new ContainerControlledLifetimeManager());
                // Resolved only so the singleton is created now rather than on first use; the
                // result is discarded.
                IoC.Resolve<IPowerShellModuleProvider>("UtilsModule");

                IoC.RegisterType<IPowerShellModuleProvider, ClusterConfigurationBL>("ClusterConfigModule", new ContainerControlledLifetimeManager());

                IoC.RegisterType<IUtilitiesBL, UtilitiesBL>(new ContainerControlledLifetimeManager(), false);
                IoC.RegisterType<ICertificateBL, CertificateBL>(new ContainerControlledLifetimeManager(), false);
                IoC.RegisterType<IClusterConfigurationBL, ClusterConfigurationBL>(new ContainerControlledLifetimeManager(), false);

                IoC.RegisterType<IPowerShellModuleProvider, ConfigurationReplicationBL>("ConfigurationReplicationModule", new ContainerControlledLifetimeManager());

                IoC.RegisterInstance(new ClientProxyFactory() as IClientProxyFactory);

                IoC.RegisterInstance(new ServiceHelper());

                IoC.Resolve<IPowerShellModuleProvider>("ClusterConfigModule");
                IoC.Resolve<IPowerShellModuleProvider>("ConfigurationReplicationModule");
                IoC.Resolve<IClusterConfigurationBL>();
                IoC.RegisterInstance(new ServiceController());
                isSetup = true;
            }
        }
    }
}
