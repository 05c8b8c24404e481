using System;
using System.ServiceModel;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using CG = Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.CredentialWallet.Configuration;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Contract;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Purge;
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Replication;
using Obrotro.DeliveryServices.CredentialWallet.Metrics;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

namespace Obrotro.DeliveryServices.CredentialWallet.Service
{
	/// <summary>
	/// Main implementation of the Credential Wallet Service.
	/// Delegates to the runtime implementation of the ICredentialWallet interface
	/// where the operation involves the storage.
	/// </summary>
	[ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
	// The behavior annotation disables the synchronization context with the AS.NET
	// session switch ("context switch") which causes significant performance 
	// degredation when ASPState is used, and "Shared" mode for the service to prevent
	// per-request service instantiation.
	//
	// Also see: http://support.microsoft.com/?scid=kb%3Ben-us%3B821268&x=14&y=18
	public class CredentialWalletService : CG.ICredentialWalletService, IWcfServiceControl
	{
		/// <summary>
		/// Built once because the service is a single instance shared by all calls. Read guards
		/// Retrieve and NumberOfEntries; write guards Store and Delete.
		/// </summary>
		readonly Authorizer ReadRole, WriteRole;

		/// <summary>
		/// Creates an instance of the Wallet Service that wraps around an <see cref="CG.ICredentialWallet"/> instance.
		/// </summary>
		/// <param name="serviceControlSettings">Contains information that identifies the service.</param>
		/// <param name="metrics">Service metrics and diagnostics.</param>
		/// <param name="walletSettings">Wallet-specific constraints.</param>
		public CredentialWalletService(ServiceControlSettings serviceControlSettings, CredentialWalletMetrics metrics, CredentialWalletSettings walletSettings)
		{
			if (metrics == null)
			{
				throw new ArgumentNullException("metrics");
			}

			if (walletSettings == null)
			{
				throw new ArgumentNullException("walletSettings");
			}

			Metrics = metrics;
			WalletSettings = walletSettings;

			// The wallet must resolve from the locator. Monitoring is optional:
			// GetInstanceOrDefault may leave it null, and NumberOfEntries then reports 0.
			Wallet = ServiceLocation.GetInstance<CG.ICredentialWallet>();
			Settings = serviceControlSettings;

            Monitoring = ServiceLocation.GetInstanceOrDefault<CG.ICredentialWalletMonitoring>();

            // Both checks are tied to the configured endpoint, so Settings must not be null here.
            ReadRole = new Authorizer(Settings.Endpoint, "read");
            WriteRole = new Authorizer(Settings.Endpoint, "write");
		}

		/// <summary>
		/// Gets the Service performance data.
		/// </summary>
		public CredentialWalletMetrics Metrics { get; private set; }

		/// <summary>
		/// Gets the wallet instance.
		/// </summary>
		public CG.ICredentialWallet Wallet { get; private set; }

        /// <summary>
        /// Gets the monitoring object, if it exists, or <c>NULL</c>.
        /// </summary>
        public CG.ICredentialWalletMonitoring Monitoring { get; private set; }

		/// <summary>
		/// Gets the Settings for the Wallet.
		/// </summary>
		public CredentialWalletSettings WalletSettings { get; private set; }

		/// <summary>
		/// Gets the WCF Service's settings.
		/// </summary>
		public ServiceControlSettings Settings { get; private set; }
	
		/// <summary>
		/// Performs cleanup when the WCF Service Host is stopped.
		/// </summary>
		public void OnStopping()
		{
			Diagnostics.TraceHelper.Tracer.WriteInformation("Credential Wallet Service stopping...");

            // Only a wallet that implements IInMemoryWalletManagement is cleared on stop. Any
            // other wallet is left as it is.
            IInMemoryWalletManagement mgmt = Wallet as IInMemoryWalletManagement;

            // this seemingly odd method is present to satiate both ends of the contract and implementation while avoiding
            // needless garbage collection
            if (mgmt == null) return;

            Diagnostics.TraceHelper.Tracer.WriteInformation("Clearing Wallet entries");
            mgmt.Clear();
        }

		/// <summary>
		/// Configures a newly-created service host to the desired behavior.
		/// </summary>
		/// <param name="host">A newly-configured ServiceHost.</param>
		public void OnServiceHostCreated(ServiceHost host)
		{
			Diagnostics.TraceHelper.Tracer.WriteInformation("Credential Wallet Service host created...");

            // This is the only endpoint added for the contract. Because fault details are off,
            // clients see just the message from the FaultException thrown in each operation.
            host.AddServiceEndpoint(typeof(CG.ICredentialWalletService), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);

			host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);
		}

		/// <summary>
		/// Called when the WCF Service Host is created.
		/// </summary>
		/// <param name="serviceControlSettings">Settings that identified this Service Host.</param>
		public void OnCreated(ServiceControlSettings serviceControlSettings)
		{
			// nothing to do here, defined by IWcfServiceControl
		}

		/// <summary>
		/// Implements the WCF API.
		/// </summary>
		public CG.WalletRecord Store(byte[] encryptedPassword, TimeSpan suggestedLifetime)
		{
		    // Kept outside the try, so a denied caller gets the authorization exception as thrown.
		    // It is not logged as a store error and not rewrapped.
		    WriteRole.Demand();

			try
			{
                // The using disposes the timer whether Store returns or throws.
                using (new WalletTimer(Metrics.ReportStoreOperationTime))
				{
					return Wallet.Store(encryptedPassword, suggestedLifetime);
				}
			}
			catch(Exception ex)
			{
				Diagnostics.WalletLogger.StoreEntryError(ex);
				// Only the message crosses the wire. The exception type and stack stay in the log.
				throw new FaultException(ex.Message);
			}
		}

		/// <summary>
		/// Implements the WCF API.
		/// </summary>
        public CG.WalletRecord Retrieve(byte[] index)
		{
		    ReadRole.Demand();

			try
			{
                using (new WalletTimer(Metrics.ReportRetrieveOperationTime))
				{
					// Built inside the try, so a malformed index is logged and faulted like any
					// other failure. The same index is passed back in the record.
					var castIndex = new CG.Index(index);
					return new CG.WalletRecord(Wallet[castIndex], castIndex);
				}
			}
			catch(Exception ex)
			{
				Diagnostics.WalletLogger.RetrieveEntryError(ex);
				throw new FaultException(ex.Message);
			}
		}

		/// <summary>
		/// Implements the WCF API.
		/// </summary>
        public void Delete(byte[] index)
		{
		    WriteRole.Demand();

			try
			{
                using (new WalletTimer(Metrics.ReportDeleteOperationTime))
				{
					Wallet.Delete(new CG.Index(index));
				}
			}
			catch(Exception ex)
			{
				Diagnostics.WalletLogger.DeleteEntryError(ex);
				throw new FaultException(ex.Message);
			}
		}

        /// <summary>
        /// Needs the read role. The count is 0 both for an empty store and when no monitoring is
        /// registered.
        /// </summary>
        public long NumberOfEntries()
        {
            ReadRole.Demand();

            try
            {
                return Monitoring == null ? 0 : Monitoring.NumberOfEntries;
            }
            catch(Exception ex)
            {
                Diagnostics.WalletLogger.NumberOfEntriesError(ex);
                throw new FaultException(ex.Message);
            }
        }
	}
}
