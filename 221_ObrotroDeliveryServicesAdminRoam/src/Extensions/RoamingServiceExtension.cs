/*
 * Converts a roaming service model into a RoamingSiteSummary of plain DTOs for the admin UI.
 * ToRoamingSummary is the only public entry point: it reads the IIS site certificate through the
 * IIS service and the token certificate through the certificate service, then fans out to private
 * converters for gateways, beacons, service records and accounts, each walking its model
 * collection in order and building new DTO lists. Every enum converter maps unlisted values to a
 * fixed default instead of throwing. Both services are resolved once from the IoC container in the
 * static constructor and shared by all calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using StoreFrontModelTokenManager = Obrotro.StoreFront.Model.TokenManagement.TokenManager;
using ICertificateBL =Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces.ICertificateBL;
using IisBL= Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces.IiisBL;
using ICertificate = Obrotro.DeliveryServices.Admin.Utils.Certificates.ICertificate;
using IISSite = Obrotro.DeliveryServices.Admin.Utils.IIS.IISSite;
using IISBinding = Obrotro.DeliveryServices.Admin.Utils.IIS.IISBinding;
using IoC = Obrotro.DeliveryServices.Admin.Utils.IoC;
using RoamingSiteSummary = Obrotro.DeliveryServices.Admin.RoamingModel.Events.RoamingSiteSummary;
using RoamingService = Obrotro.StoreFront.Model.Roaming.RoamingService;

using ModelGateways = Obrotro.StoreFront.Model.Roaming.Gateways;
using ModelRoamingGateway = Obrotro.StoreFront.Model.Roaming.RoamingGateway;
using ModelServiceRecordGateway = Obrotro.StoreFront.Model.Roaming.ServiceRecordGateway;

using DTOGateways = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.GatewayDTO;
using DTOGatewayToService = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.GatewayRefDto;
using DTOAccessGatewayVersion = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.AccessGatewayVersion;
using Metadata = Obrotro.StoreFront.Model.Roaming.Metadata;
using TrustValueDTO = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.TrustValueDto;
using TrustValue = Obrotro.StoreFront.Model.Roaming.TrustValue;
using Properties = Obrotro.StoreFront.Model.Roaming.Properties;
using TrustSettings =Obrotro.StoreFront.Model.Roaming.TrustSettings;
using ServiceMetaDataDto = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.ServiceMetaDataDto;
using SimplePropertyDto = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.SimplePropertyDto;
using TrustSettingDto = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.TrustSettingDto;
using AccountDto = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.AccountDto;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Extensions
{

	public static class RoamingServiceExtension
	{
		/// <summary>
		/// Resolved in the static constructor; GetIISSiteInfo asks it for the list of web sites.
		/// </summary>
		private static IisBL IISBl { get; set; }
		/// <summary>
		/// Resolved in the static constructor; ToRoamingSummary uses it to look up certificates by
		/// the token manager's trusted-issuer id.
		/// </summary>
		private static ICertificateBL CertificateBl { get; set; }

		/// <summary>
		/// Runs once before the class is first used, so a resolution failure surfaces as a
		/// TypeInitializationException on the first call to any extension.
		/// </summary>
		static RoamingServiceExtension()
		{
			IISBl = IoC.Resolve<IisBL>();
			CertificateBl = IoC.Resolve<ICertificateBL>();	
		}


		/// <summary>
		/// Returns null for a null service; otherwise builds the whole summary in one object
		/// initializer after the IIS, HTTPS and certificate lookups below.
		/// </summary>
		public static RoamingSiteSummary ToRoamingSummary(this RoamingService roamingService)
		{
			if (roamingService == null)
			{
				return null;
			}

			string websiteName;
			ICertificate iisCertificate;

			// Failures are swallowed inside GetIISSiteInfo, leaving an empty name and a null
			// certificate instead of aborting the summary.
			GetIISSiteInfo(roamingService.SiteId, out websiteName, out iisCertificate);
			bool useHttps = false;
			var val = string.Empty;
			// TryGetValue sets val to null on a miss, so a missing key or empty value leaves
			// useHttps false; any other value must be "true" or "false" in any letter case, since
			// bool.Parse throws FormatException for something like "yes".
			roamingService.FeatureData.TryGetValue("UseHttps", out val);
			if (!string.IsNullOrEmpty(val))
				useHttps = bool.Parse(val);

			// SingleOrDefault throws InvalidOperationException if more than one token manager has
			// this display name; the match supplies ServiceId and the certificate id below.
			var tokenManager = roamingService.TokenManagers.SingleOrDefault(x => x.DisplayName == "Roaming Consumer");

			// certs may come back null; only the first certificate found is kept.
			var certs = CertificateBl.GetCertificate(tokenManager.TrustedIssuers.DecipherId);

			ICertificate tokenCertificate = null;

			if (certs != null)
			{
				tokenCertificate = certs.FirstOrDefault();
			}

			// Url is Routing and VirtualPath joined with no separator, so any slash must already
			// be part of one of them. Only Gateways can come out null here; the other converters
			// iterate their model collections directly and throw if one is null.
			RoamingSiteSummary siteSummary = new RoamingSiteSummary()
							{
								Url = roamingService.Routing + roamingService.VirtualPath, 
								UseHttps = useHttps, 
								IISCertificate = iisCertificate,
								ServiceId = tokenManager.Id,
								ServiceTokenCertificateId = tokenManager.TrustedIssuers.DecipherId,
								ServiceTokenCertificate = tokenCertificate,
								Gateways = ConvertListGatewayToListGatewayDTO(roamingService),
								InternalBeacons = ConvertListBeaconToListBeaconDTO(roamingService.Roaming.Beacons.Internal),
								ExternalBeacons = ConvertListBeaconToListBeaconDTO(roamingService.Roaming.Beacons.External),
								ServiceRecords = ConvertServiceRecordsToListServiceDTO(roamingService.Roaming.ServiceRecords),
								Accounts = AccountsToListAccountDTO(roamingService.Roaming.Accounts)
							};
			return siteSummary;
		}

		/// <summary>
		/// Single throws when no site or more than one site has this id, and the empty catch turns
		/// that and any other failure into the defaults set first: an empty name and a null
		/// certificate.
		/// </summary>
		private static void GetIISSiteInfo(long siteId, out string name, out ICertificate certificate)
		{
			name = string.Empty;
			certificate = null;
			try
			{
				IISSite iisSite =
					IISBl.GetWebSites().Single(site => site.Id == siteId);
				if (iisSite != null)
				{
					name = iisSite.Name;
					// With no preferred binding the certificate stays null while the site name is
					// still returned.
					IISBinding binding = iisSite.GetPreferedBinding();
					if (binding != null)
					{
						certificate = binding.Certificate;
					}
				}
			}
			catch
			{
			}
		}


		/// <summary>
		/// Unlike the other list converters, returns null rather than throwing when the model has
		/// no gateway collection. The whole service is passed on so each gateway can be matched
		/// against every service record.
		/// </summary>
		private static List<DTOGateways> ConvertListGatewayToListGatewayDTO(RoamingService roamingService)
		{
			var gateways = roamingService.Roaming.Gateways;
			// Handle null values
			if (gateways == null)
				return null;

			var convertedGatewayList = new List<DTOGateways>();
			foreach (var gateway in gateways)
			{
				// Null entries in the model list become null entries in the result, so positions
				// stay aligned.
				convertedGatewayList.Add(ConvertRoamingModelToGatewayDTO(gateway, roamingService));
			}

			return convertedGatewayList;
		}

		/// <summary>
		/// Copies the gateway's scalar settings, converts its enums, turns null URIs into empty
		/// strings and collects the service records that refer to it.
		/// </summary>
		private static DTOGateways ConvertRoamingModelToGatewayDTO(ModelRoamingGateway gateway, RoamingService roamingService)
		{
			if (gateway == null)
				return null;

			DTOGateways convertedGateway =
				new DTOGateways
					{
						IPAddress = gateway.IpAddress,
						RequestTicketTwoSTA = gateway.RequestTicketTwoStas,
						Logon = ConvertLogonTypeToGatewayLogonType(gateway.Logon),
						SessionReliability = gateway.SessionReliability,
						StasUseLoadBalancing = gateway.StasUseLoadBalancing,
						StaBypassDuration = gateway.StasBypassDuration,
						SmartCardFallback = ConvertLogonTypeToGatewayLogonType(gateway.SmartCardFallback),
						SecureTicketAuthorityURLs = ConvertListUriToListString(gateway.SecureTicketAuthorityUrls),
						Name = gateway.Name,
						ID = gateway.Id,
						DeploymentType = ConvertRoamingModelDeploymentToDeploymentMode(gateway.Deployment),
						CallbackURL = gateway.CallbackUrl != null ? gateway.CallbackUrl.ToString() : "",
						ServicesUsingGateway = ProcessServicesUsingGateway(roamingService.Roaming.ServiceRecords, gateway),
						AccessGatewayVersion = GatewayVersionToAccessGatewayVersion(gateway.Version),
						Address = gateway.Location != null ? gateway.Location.ToString() : "",
						GslbAddress = gateway.GslbLocation != null ? gateway.GslbLocation.ToString() : "",
						NetScalerTrustCertificates = NetScalerGatewayCertificatesToDictonary(gateway.NetScalerTrustCertificates)
					};

			// Set after the initializer because it reads the DeploymentType converted there.
			// ClusterNodes always holds exactly one string: Location when it is set and the
			// deployment is not AccessController, else an empty string; an Appliance gateway with
			// a location gives [location], an AccessController one gives [""].
			convertedGateway.ClusterNodes = new List<string>() {
				(gateway.Location != null && convertedGateway.DeploymentType != Obrotro.DeliveryServices.Admin.RoamingModel.DTO.DeploymentMode.AccessController ?
				gateway.Location.ToString() : "")};
						
			return convertedGateway;
		}


		/// <summary>
		/// Maps certificate id to thumbprint, skipping null entries and entries missing either
		/// value; a null collection gives an empty dictionary, and a repeated id keeps the last
		/// thumbprint because the indexer overwrites.
		/// </summary>
		private static Dictionary<string, string> NetScalerGatewayCertificatesToDictonary(StoreFront.Model.Common.Certificates certs)
		{
			var ret = new Dictionary<string, string>();
			if (certs != null)
			{
				foreach (var cert in certs)
				{
					if (cert != null && cert.Id != null && cert.Thumbprint != null)
					{
						ret[cert.Id] = cert.Thumbprint;
					}
				}
			}
			return ret;
		}



		/// <summary>
		/// Both known versions map by name; any other value falls back to Version10_0_69_4.
		/// </summary>
		private static DTOAccessGatewayVersion GatewayVersionToAccessGatewayVersion(StoreFront.Model.Roaming.GatewayVersion gv)
		{
			switch (gv)
			{
				case StoreFront.Model.Roaming.GatewayVersion.Version10_0_69_4:
					return DTOAccessGatewayVersion.Version10_0_69_4;
				case StoreFront.Model.Roaming.GatewayVersion.Version9x:
					return DTOAccessGatewayVersion.Version9x;
				default:
					return DTOAccessGatewayVersion.Version10_0_69_4;
			}
		}


		/// <summary>
		/// serviceRecords must not be null. The query keeps only references whose Reference equals
		/// gateway.Id, so every key produced is that id and each value is the referenced gateway's
		/// name; ToDictionary throws ArgumentException if one record refers to the gateway twice.
		/// </summary>
		private static Dictionary<string, string> ProcessServicesUsingGateway(Obrotro.StoreFront.Model.Roaming.ServiceRecords serviceRecords, Obrotro.StoreFront.Model.Roaming.RoamingGateway gateway)
		{
			var serviceRecordGateways = new Dictionary<string, string>();

			foreach (var item in serviceRecords)
			{
				var keyValues = from service in item.Gateways
								where service.Reference == gateway.Id
								select service;

				serviceRecordGateways.AddAll(keyValues.ToDictionary(service => service.Reference, service => service.Gateway.Name));
			}

			return serviceRecordGateways;
		}



		/// <summary>
		/// Each listed logon type maps by name; unlisted values become None.
		/// </summary>
		private static DTO.LogonType ConvertLogonTypeToGatewayLogonType(Obrotro.StoreFront.Model.Roaming.GatewayLogonType type)
		{
			switch (type)
			{
				case Obrotro.StoreFront.Model.Roaming.GatewayLogonType.Domain:
					return DTO.LogonType.Domain;
				case Obrotro.StoreFront.Model.Roaming.GatewayLogonType.DomainAndRSA:
					return DTO.LogonType.DomainAndRSA;
				case Obrotro.StoreFront.Model.Roaming.GatewayLogonType.GatewayKnows:
					return DTO.LogonType.GatewayKnows;
				case Obrotro.StoreFront.Model.Roaming.GatewayLogonType.None:
					return DTO.LogonType.None;
				case Obrotro.StoreFront.Model.Roaming.GatewayLogonType.RSA:
					return DTO.LogonType.RSA;
				case Obrotro.StoreFront.Model.Roaming.GatewayLogonType.SMS:
					return DTO.LogonType.SMS;
				case Obrotro.StoreFront.Model.Roaming.GatewayLogonType.UsedForHDXOnly:
					return DTO.LogonType.UsedForHDXOnly;
			   case Obrotro.StoreFront.Model.Roaming.GatewayLogonType.SmartCard:
					return DTO.LogonType.SmartCard;

				default:
					return DTO.LogonType.None;
			}
		}

		/// <summary>
		/// Compares case-sensitively against the enum names: only an exact "Appliance" yields
		/// Appliance, while null, empty, "AccessController" or anything else, such as "appliance",
		/// yields AccessController.
		/// </summary>
		private static Obrotro.DeliveryServices.Admin.RoamingModel.DTO.DeploymentMode ConvertRoamingModelDeploymentToDeploymentMode(string deploymentString)
		{
			if (string.IsNullOrEmpty(deploymentString))
			{
				return Obrotro.DeliveryServices.Admin.RoamingModel.DTO.DeploymentMode.AccessController;
			}

			var convertedValue = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.DeploymentMode.AccessController;

			if (deploymentString.Equals(Obrotro.DeliveryServices.Admin.RoamingModel.DTO.DeploymentMode.AccessController.ToString()))
			{
				convertedValue = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.DeploymentMode.AccessController;
			}

			if (deploymentString.Equals(Obrotro.DeliveryServices.Admin.RoamingModel.DTO.DeploymentMode.Appliance.ToString()))
			{
				convertedValue = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.DeploymentMode.Appliance;
			}

			return convertedValue;
		}

		/// <summary>
		/// Builds one SecureTicketAuthority per entry from its URL, validation flag and validation
		/// secret, keeping order; a null collection makes Select throw ArgumentNullException.
		/// </summary>
		private static List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.SecureTicketAuthority> ConvertListUriToListString(Obrotro.StoreFront.Model.Roaming.SecureTicketAuthorityUrls uris)
		{
			return uris.Select(x => new Obrotro.DeliveryServices.Admin.RoamingModel.DTO.SecureTicketAuthority(x.StaUrl, x.StaValidationEnabled, x.StaValidationSecret)).ToList();
		}



		/// <summary>
		/// Builds a BeaconDTO from each beacon's Id and Path in list order; serves both site-level
		/// and per-record internal and external beacons, none of which may be null.
		/// </summary>
		private static List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.BeaconDTO> ConvertListBeaconToListBeaconDTO(List<Obrotro.StoreFront.Model.Roaming.Beacon> beacons)
		{
			List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.BeaconDTO> convertedBeaconList = new List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.BeaconDTO>();
			foreach (var beacon in beacons)
			{
				convertedBeaconList.Add(new Obrotro.DeliveryServices.Admin.RoamingModel.DTO.BeaconDTO(beacon.Id, beacon.Path));
			}
			return convertedBeaconList;
		}

		/// <summary>
		/// Builds one ServiceDTO per record, reusing the beacon and gateway reference converters
		/// for its nested lists.
		/// </summary>
		private static List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.ServiceDTO> ConvertServiceRecordsToListServiceDTO(Obrotro.StoreFront.Model.Roaming.ServiceRecords serviceRecords)
		{
			var convertedServicesRecordList = new List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.ServiceDTO>();
			foreach (var serviceRecord in serviceRecords)
			{
				var convertedService = new DTO.ServiceDTO
				{
					Address = serviceRecord.Address,
					ID = serviceRecord.Id,
					Name = serviceRecord.Name,
					InternalBeacons = ConvertListBeaconToListBeaconDTO(serviceRecord.Beacons.Internal),
					ExternalBeacons = ConvertListBeaconToListBeaconDTO(serviceRecord.Beacons.External),
					Description = serviceRecord.Description,
					GatewayRefs = ServiceRecordGatewayToListGatewayRefDTO(serviceRecord.Gateways),
					OptimalGatewayRefs = ServiceRecordGatewayToListOptimalGatewayRefDTO(serviceRecord.OptimalGateways),
					ServiceRef = serviceRecord.ServiceRef,
					ServiceType = ServiceTypeConverter(serviceRecord.Type)
				};
				
				convertedServicesRecordList.Add(convertedService);
			}
			return convertedServicesRecordList;
		}

		/// <summary>
		/// Unlisted service types fall back to Store.
		/// </summary>
		private static Obrotro.DeliveryServices.Admin.RoamingModel.DTO.ServiceType ServiceTypeConverter(Obrotro.StoreFront.Model.Roaming.ServiceType serviceType)
		{
			switch (serviceType)
			{
				case StoreFront.Model.Roaming.ServiceType.Store:
					return DTO.ServiceType.Store;
				case StoreFront.Model.Roaming.ServiceType.VPN:
					return DTO.ServiceType.VPN;
				default:
					return DTO.ServiceType.Store;
			}
		}

		/// <summary>
		/// Keeps each reference's target id and Default flag; these ids are the gateway ids
		/// ProcessServicesUsingGateway matches against.
		/// </summary>
		private static List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.GatewayRefDto> ServiceRecordGatewayToListGatewayRefDTO(Obrotro.StoreFront.Model.Roaming.ServiceRecordGateways gateways)
		{
			var convertedGatewayRefList = new List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.GatewayRefDto>();
			foreach (var gateway in gateways)
			{
				var convertedGateway = new Obrotro.DeliveryServices.Admin.RoamingModel.DTO.GatewayRefDto
				{
					Default = gateway.Default,
					RefId = gateway.Reference
				};

				convertedGatewayRefList.Add(convertedGateway);
			}
			return convertedGatewayRefList;
		}

		/// <summary>
		/// Optimal references carry only the target id, so unlike GatewayRefDto no Default flag is
		/// copied.
		/// </summary>
		private static List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.OptimalGatewayRefDTO> ServiceRecordGatewayToListOptimalGatewayRefDTO(Obrotro.StoreFront.Model.Roaming.ServiceRecordOptimalGateways gateways)
		{
			var convertedGatewayRefList = new List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.OptimalGatewayRefDTO>();
			foreach (var gateway in gateways)
			{
				var convertedGateway = new Obrotro.DeliveryServices.Admin.RoamingModel.DTO.OptimalGatewayRefDTO()
				{
					RefId = gateway.Reference
				};

				convertedGatewayRefList.Add(convertedGateway);
			}
			return convertedGatewayRefList;
		}

		/// <summary>
		/// Builds one AccountDto per account, converting its annotated services, metadata and both
		/// enums; account metadata and annotated service metadata share one converter.
		/// </summary>
		private static List<AccountDto> AccountsToListAccountDTO(Obrotro.StoreFront.Model.Roaming.Accounts accounts)
		{
			var convertedAccountsList = new List<AccountDto>();
			foreach (var account in accounts)
			{
				var convertedAccount = new AccountDto
				{
					Name = account.Name,
					Id = account.Id,
					Description = account.Description,
					AnnotatedServices = AnnotatedServiceRecordsToListAnnotatedServiceDTO(account.AnnotatedServiceRecords),
					MetaData = metaDataToServiceMetaDataDTO(account.Metadata),
					Published = account.Published,
					RemoteAccessType = RemoteAccessTypeToRemoteAccessTypeDTO(account.RemoteAccessType),
					UpdaterType = UpdaterTypeToUpdateTypeDto(account.UpdaterType)
				};

				convertedAccountsList.Add(convertedAccount);
			}
			return convertedAccountsList;
		}

		/// <summary>
		/// Each annotated service record becomes a DTO holding its ServiceRef and converted
		/// metadata, in input order.
		/// </summary>
		private static List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.AnnotatedServiceDto> AnnotatedServiceRecordsToListAnnotatedServiceDTO(Obrotro.StoreFront.Model.Roaming.AnnotatedServiceRecords accounts)
		{
			var convertedAnnotatedServicesList = new List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.AnnotatedServiceDto>();
			foreach (var descriptor in accounts)
			{
				var convertedAnnotatedService = new Obrotro.DeliveryServices.Admin.RoamingModel.DTO.AnnotatedServiceDto
				{
					ServiceRef = descriptor.ServiceRef,
					MetaData = metaDataToServiceMetaDataDTO(descriptor.Metadata)
				};

				convertedAnnotatedServicesList.Add(convertedAnnotatedService);
			}

			return convertedAnnotatedServicesList;
		}

		/// <summary>
		/// metaData is read without a null check; Plugins is assigned directly while properties and
		/// trust settings are rebuilt as DTO lists.
		/// </summary>
		private static ServiceMetaDataDto metaDataToServiceMetaDataDTO(Metadata metaData)
		{

			var convertedValue = new ServiceMetaDataDto()
			{
				Plugins = metaData.Plugins,
				SimpleProperties = PropertiesToListSimplePropertiesDTO(metaData.Properties),
				TrustSettings = TrustSettingsToListTrustSettingDTO(metaData.TrustSettings)
			};

			return convertedValue;
		}

		/// <summary>
		/// Each key/value pair becomes a SimplePropertyDto, in the order the collection enumerates
		/// them.
		/// </summary>
		private static List<SimplePropertyDto> PropertiesToListSimplePropertiesDTO(Obrotro.StoreFront.Model.Roaming.Properties properties)
		{
			List<SimplePropertyDto> convertedlist = new List<SimplePropertyDto>();

			foreach (KeyValuePair<string, string> pair in properties)
			{
				var convertedValue = new SimplePropertyDto
				{
					Name = pair.Key,
					Value = pair.Value
				};

				convertedlist.Add(convertedValue);
			}
			return convertedlist;
		}

		/// <summary>
		/// Each named trust setting becomes a TrustSettingDto whose value goes through
		/// TrustValueToTrustSettingDTO.
		/// </summary>
		private static List<TrustSettingDto> TrustSettingsToListTrustSettingDTO(TrustSettings trustSettings)
		{

			var convertedlist = new List<TrustSettingDto>();

			foreach (KeyValuePair<string, TrustValue> pair in trustSettings)
			{
				var convertedValue = new TrustSettingDto()
				{
					Name = pair.Key,
					Value = TrustValueToTrustSettingDTO(pair.Value)
				};

				convertedlist.Add(convertedValue);
			}

			return convertedlist;
		}

		/// <summary>
		/// Unrecognised trust values fall back to Ask.
		/// </summary>
		private static TrustValueDTO TrustValueToTrustSettingDTO(TrustValue trustSettings)
		{
			switch (trustSettings)
			{
				case TrustValue.Ask:
					return TrustValueDTO.Ask;
				case TrustValue.No:
					return TrustValueDTO.No;
				case TrustValue.Yes:
					return TrustValueDTO.Yes;
				default:
					return TrustValueDTO.Ask;
			}
		}

		/// <summary>
		/// Unlisted remote access types fall back to FullVPN rather than None.
		/// </summary>
		private static Obrotro.DeliveryServices.Admin.RoamingModel.DTO.RemoteAccessTypeDto RemoteAccessTypeToRemoteAccessTypeDTO(StoreFront.Model.Roaming.RemoteAccessType remoteAccess)
		{
			switch (remoteAccess)
			{
				case StoreFront.Model.Roaming.RemoteAccessType.FullVPN:
					
					return DTO.RemoteAccessTypeDto.FullVPN;
				case StoreFront.Model.Roaming.RemoteAccessType.None:
					
					return DTO.RemoteAccessTypeDto.None;
				case StoreFront.Model.Roaming.RemoteAccessType.StoresOnly:
					
					return DTO.RemoteAccessTypeDto.StoresOnly;
				default:
					
					return DTO.RemoteAccessTypeDto.FullVPN;
			}
		}

		/// <summary>
		/// Unlisted updater types map to Obrotro.
		/// </summary>
		private static Obrotro.DeliveryServices.Admin.RoamingModel.DTO.UpdaterTypeDto UpdaterTypeToUpdateTypeDto(StoreFront.Model.Roaming.UpdaterType updaterType)
		{
			switch (updaterType)
			{
				case StoreFront.Model.Roaming.UpdaterType.Obrotro:
					return DTO.UpdaterTypeDto.Obrotro;
				case StoreFront.Model.Roaming.UpdaterType.MerchandisingServer:
					return DTO.UpdaterTypeDto.MerchandisingServer;
				case StoreFront.Model.Roaming.UpdaterType.None:
					return DTO.UpdaterTypeDto.None;
				default:
					return DTO.UpdaterTypeDto.Obrotro;
			}
		}
	}
}
