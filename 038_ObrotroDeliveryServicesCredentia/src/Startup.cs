using System;
using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using CG = Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.CredentialWallet.Configuration;
using Obrotro.DeliveryServices.CredentialWallet.InMemory;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Contract;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Replication;
using Obrotro.DeliveryServices.CredentialWallet.Metrics;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.CredentialWallet.Service
{
  /// <summary>
  /// Handles the registration of the wallet service with the service locator.
  /// </summary>
  public class Startup : IStartupModule
  {
    /// <summary>
    /// The name of the service in the Service Locator
    /// </summary>
    public const string ServiceName = "credentialWalletService";

    /// <summary>
    /// The name of the wallet settings in the Service Locator
    /// </summary>
    public const string CredentialWalletSettingsName = "credentialWalletSettings";

    /// <summary>
    /// The name of the wallet settings in the Service Locator
    /// </summary>      
    public const string InMemoryWalletSettingsName = "inMemoryWalletSettings";

    /// <summary>
    /// The name of the component in the service locator
    /// </summary>
    public const string InMemoryWalletName = "inMemoryWallet";

    /// <summary>
    /// The name of the component in the service locator
    /// </summary>
    public const string InMemoryWalletMonitoringName = "inMemoryMonitoring";

    /// <summary>
    /// The name of the metrics component.
    /// </summary>
    public const string MetricsName = "credentialWalletMetrics";

    /// <summary>
    /// The name of the replication provider in the service locator.
    /// </summary>
    public const string ReplicationFactoryName = "meshReplicationFactory";

    /// <summary>
    /// The name of the WCF Settings object.
    /// </summary>
    public const string CredentialWalletWcfSettingsName = "credentialWalletService";

    /// <summary>
    /// Registers the components in Windsor.
    /// Called after PreRegister.
    /// </summary>
    public void RegisterComponents()
    {
      // Every registration uses a factory method, so dependencies are resolved when a component is
      // first resolved, not here. That makes the order of these calls free. With Windsor's default
      // singleton lifestyle, each factory runs once. The settings they read are registered in
      // PreRegisterComponents. The monitoring factory casts the resolved wallet, so whatever
      // ICredentialWallet is registered must also implement ICredentialWalletMonitoring, or
      // resolving monitoring throws InvalidCastException.
      var container = GetWindsorContainer();

      // register metrics
      container.Register(Component.For<CredentialWalletMetrics>().Named(MetricsName)
                            .UsingFactoryMethod(() => new CredentialWalletMetrics()));

      // register replication provider
      container.Register(
        Component.For<IReplicationChannelFactory>().Named(ReplicationFactoryName).UsingFactoryMethod(
          () => new MeshReplicationFactory(
            ServiceLocation.GetInstance<InMemoryCredentialWalletSettings>())));

      // register wallet instance with the container 
      container.Register(Component.For<CG.ICredentialWallet>().Named(InMemoryWalletName).UsingFactoryMethod(
        () => new InMemoryWallet(
          ServiceLocation.GetInstance<CredentialWalletMetrics>(),
          ServiceLocation.GetInstance<InMemoryCredentialWalletSettings>())));

      // register the monitoring interface
      container.Register(
        Component.For<CG.ICredentialWalletMonitoring>()
          .Named(InMemoryWalletMonitoringName)
          .UsingFactoryMethod(() => (CG.ICredentialWalletMonitoring) ServiceLocation.GetInstance<CG.ICredentialWallet>()));

      // register WCF wrapper for the wallet instance
      // find the service control settings by name
      container.Register(Component.For<IWcfServiceControl>().Named(ServiceName).UsingFactoryMethod(
        () =>
        new CredentialWalletService(
          ServiceLocation.GetInstance<ServiceControlsSettings>().First(CredentialWalletServiceSettings()),
          ServiceLocation.GetInstance<CredentialWalletMetrics>(),
          ServiceLocation.GetInstance<CredentialWalletSettings>())));
    }

    /// <summary>
    /// Picks the service control settings whose Name matches ServiceName. First throws
    /// InvalidOperationException when no entry matches, so the service cannot be built without a
    /// "credentialWalletService" entry.
    /// </summary>
    private static Func<ServiceControlSettings, bool> CredentialWalletServiceSettings()
    {
      // The comparison is ordinal and case-sensitive: "CredentialWalletService" does not match. An
      // entry with a null Name throws here.
      return serviceControlSettings => serviceControlSettings.Name.Equals(ServiceName, StringComparison.Ordinal);
    }

    /// <summary>
    /// Registers components required for operation that are not dependent on configuration.
    /// Invoked before RegisterComponents() and PostRegisterComponents().
    /// </summary>         
    public void PreRegisterComponents()
    {
      // The configuration parsers run only when the settings are first resolved. A configuration
      // error therefore shows up at that resolve, not during registration.
      var container = GetWindsorContainer();

      // register credential wallet settings
      container.Register(Component.For<CredentialWalletSettings>().Named(CredentialWalletSettingsName)
                            .UsingFactoryMethod(() => new CredentialWalletSettingsConfigurationParser().CreateCredentialWalletSettings()));

      // register in-memory credential wallet settings
      container.Register(Component.For<InMemoryCredentialWalletSettings>().Named(InMemoryWalletSettingsName)
                          .UsingFactoryMethod(
                            () => new InMemoryConfigurationParser().CreateInMemoryCredentialWalletSettings()));
    }

    /// <summary>
    /// Registers required components that require configuration.  Called after RegisterComponents().
    /// </summary>
    public void PostRegisterComponents()
    {
    }

    private static WindsorContainer GetWindsorContainer()
    {
      // All three registration phases write into this one container.
      return WindsorServiceLocatorInitializer.Locator.Container;
    }
  }
}
