using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces
{
	/// <summary>
	/// Business layer for gateways, beacons, services, accounts and optimal gateway routing.
	/// </summary>
	public interface IRoamingBL
	{
		void SetExternalBeacons(List<BeaconDTO> beacons);
		void SetInternalBeacon(BeaconDTO beacon);
		void AddExternalBeacon(BeaconDTO beacon);
		void AddBeaconsFromGateways(List<GatewayDTO> gateways);
		void AddV9Gateway(GatewayDTO gateway);
		void AddV10Gateway(GatewayDTO gateway);
		void AddHDXGateway(GatewayDTO gateway);
		/// <summary>
		/// When includeHDXGateways is false, the gateways added through AddHDXGateway are left out
		/// of the list.
		/// </summary>
		List<GatewayDTO> GetGateways(bool includeHDXGateways);
		void UpdateGateway(GatewayDTO gateway);
		void RemoveGateway(GatewayDTO gateway);
		/// <summary>
		/// The returned flag reports the outcome of the update, so callers should check it.
		/// </summary>
		bool UpdateService(ServiceDTO service);
		void AddService(ServiceDTO newService);
		void RemoveService(ServiceDTO service);
		AccountDto GetAccount(string accountId);
		void SetAccounts(List<AccountDto> accounts);
		void UpdateAccount(AccountDto account);
		/// <summary>
		/// Use this when it is unknown whether the account already exists.
		/// </summary>
		void AddOrUpdateAccount(AccountDto newAccount);
		void SetAccountRemoteAccessType(string serviceRef, RemoteAccessTypeDto remoteAccessType);
		/// <summary>
		/// Selecting one updater type replaces the other choices for the account.
		/// </summary>
		void SetAccountReceiverObrotroUpdater(string serviceRef, IEnumerable<Guid> pluginIds);
		void SetAccountReceiverMerchandisingServerUpdater(string serviceRef, string serverUrl);
		void SetAccountNoReceiverUpdater(string serviceRef);
		void RemoveStoreFromServicesAndAccounts(IISSiteDetails iisSiteDetails);
		void SetServiceGateways(string serviceRef, IList<GatewayDTO> gateways);
		/// <summary>
		/// The document returned here is the input to TestSecureTicketAuthorities and to both
		/// import methods.
		/// </summary>
		NetScalerConfigurationDocument ReadNetScalerConfiguration(string filePath);
		List<StaValidationStatus> TestSecureTicketAuthorities(NetScalerConfigurationDocument document);
		/// <summary>
		/// This only validates the document. ImportNetScalerConfiguration is the method that writes
		/// the configuration.
		/// </summary>
		DocumentValidation TestImportNetScalerConfiguration(NetScalerConfigurationDocument document, bool ignoreStaErrors = false, RoamingGateway gatewayToOverwrite = null, string callbackUrl = null);
		/// <summary>
		/// When gatewayToOverwrite is given, that existing gateway is replaced instead of a new one
		/// being added.
		/// </summary>
		DocumentValidation ImportNetScalerConfiguration(NetScalerConfigurationDocument document, bool ignoreStaErrors = false, RoamingGateway gatewayToOverwrite = null, bool createNew = false, string callbackUrl = null);
		void UpdateMerchandisingServers(IISSiteDetails iisSiteDetails, IEnumerable<string> servers);
		bool InstallAGDiscoverFeature();
		bool InstallRoamingFeature();
		RoamingSiteSummary GetRoamingSite();

		/// <summary>
		/// Add a new Authentication Certificate to service peerdestinations section
		/// </summary>
		/// <param name="authServiceId">service Id to be updated</param>
		/// <param name="authServiceTokenIssuerUrl">token issuer url in service</param>
		/// <param name="authServiceTokenCertificateId">certificate thumbprint in service</param>
		/// <param name="authServiceTokenCertificate">certificate to be added</param>
		void AddAuthenticationCertificate(string authServiceId, string authServiceTokenIssuerUrl, string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate);

		/// <summary>
		/// Update an Authentication Certificate in service peerdestinations section
		/// </summary>
		/// <param name="authServiceTokenCertificateId">ticket certificate thumbprint in the service</param>
		/// <param name="authServiceTokenCertificate">new ticket certificate</param>
		void UpdateAuthenticationCertificate(string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate);

		/// <summary>
		/// Invokes powershell command to create optimal gateways for a store.
		/// </summary>
		void AddStoreOptimalGateway(long siteId, string virtualPath, string gatewayId, List<string> farms, bool useTwoTickets, bool enabledOnDirectAccess, List<string> zones = null);

		/// <summary>
		/// Invokes powershell command to remove store level optimal gateway with given gateway id.
		/// </summary>
		void RemoveStoreOptimalGateway(long siteId, string virtualPath, string gatewayId);

		/// <summary>
		/// Invokes powershell command to remove all store level optimal gateways.
		/// </summary>
		void RemoveAllStoreOptimalGateway(long siteId, string virtualPath);
	}
}
