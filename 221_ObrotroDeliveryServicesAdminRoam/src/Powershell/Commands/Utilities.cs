/*
 * Converts PowerShell output objects into the roaming admin DTOs: gateways, services with their
 * beacons and gateway references, and accounts with their metadata. Each extractor reads named
 * properties off a PSObject through the GetStringValue, GetBoolValue, GetEnumValue, GetValue and
 * GetValues helpers. Nested objects are delegated to private helpers. ExtractGateway,
 * ExtractService and ExtractAccount return null for a null input. The methods keep no state, so
 * they can be passed as Select delegates, as GetGatewaysCommand does with ExtractGateway.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    [System.ComponentModel.Localizable(false)]
    public static class Utilities
    {
        public static GatewayDTO ExtractGateway (PSObject psGateway)
        {
            if (psGateway == null)
            {
                return null;
            }

            // Every field comes from a property of the same or a similar name, and nested
            // collections are built by the helpers below. StaBypassDuration goes through
            // TimeSpan.Parse, so a string such as "00:05:00" becomes five minutes. A null value
            // throws ArgumentNullException and a malformed one throws FormatException, failing the
            // whole extraction.
            var gatewayDTO = new GatewayDTO
                                 {
                                     AccessGatewayVersion = psGateway.GetEnumValue<AccessGatewayVersion>("AccessGatewayVersion"),
                                     Name = psGateway.GetStringValue("Name"),
                                     ID = psGateway.GetStringValue("ID"),
                                     Logon = psGateway.GetEnumValue<LogonType>("Logon"),
                                     SmartCardFallback = psGateway.GetEnumValue<LogonType>("SmartCardFallback"),
                                     Address = psGateway.GetStringValue("Address"),
                                     Default = psGateway.GetBoolValue("Default"),
                                     DeploymentType = psGateway.GetEnumValue<DeploymentMode>("DeploymentType"),
                                     CallbackURL = psGateway.GetStringValue("CallbackURL"),
                                     SessionReliability = psGateway.GetBoolValue("SessionReliability"),
                                     RequestTicketTwoSTA = psGateway.GetBoolValue("RequestTicketTwoSTA"),
                                     IPAddress = psGateway.GetStringValue("IPAddress"),
                                     SilentAuthenticationURLs = psGateway.GetValues<string>("SilentAuthenticationURLs").ToList(),
                                     SecureTicketAuthorityURLs = GetSecureTicketAuthorityUrls(psGateway.GetValues<PSObject>("SecureTicketAuthorityURLs").ToList()),
                                     ClusterNodes = psGateway.GetValues<string>("ClusterNodes").ToList(),
                                     ServicesUsingGateway = GetServicesDetails(psGateway.GetValues<PSObject>("ServicesUsingGateway").ToList()),
                                     StasUseLoadBalancing = psGateway.GetBoolValue("StasUseLoadBalancing"),
                                     StaBypassDuration = TimeSpan.Parse(psGateway.GetStringValue("StaBypassDuration")),
                                     NetScalerTrustCertificates = GetNetScalerTrustCertificates(psGateway.GetValues<PSObject>("NetScalerTrustCertificates").ToList()),
                                     GslbAddress = psGateway.GetStringValue("GslbAddress")
                                 };

            return gatewayDTO;
        }

        /// <summary>
        /// Maps each service's ServiceRef to its Name. A null or empty list gives an empty
        /// dictionary, and ToDictionary throws ArgumentException if two services share a reference.
        /// </summary>
        private static Dictionary<string, string> GetServicesDetails(List<PSObject> services)
        {
            if (services == null || services.Count <= 0)
            {
                return new Dictionary<string, string>();
            }

            return services.ToDictionary(service => service.GetStringValue("ServiceRef"), service => service.GetStringValue("Name"));
        }

        /// <summary>
        /// Same shape as the services map, keyed by certificate Id with the thumbprint as the
        /// value. A repeated Id throws ArgumentException.
        /// </summary>
        private static Dictionary<string, string> GetNetScalerTrustCertificates(List<PSObject> netscalerTrustObjects)
        {
            if (netscalerTrustObjects == null || netscalerTrustObjects.Count <= 0)
            {
                return new Dictionary<string, string>();
            }

            return netscalerTrustObjects.ToDictionary(service => service.GetStringValue("Id"), service => service.GetStringValue("Thumbprint"));
        }

        /// <summary>
        /// Builds one SecureTicketAuthority per object from its URL, validation flag and validation
        /// secret, keeping input order. A null list gives an empty list, and so does an empty one.
        /// </summary>
        private static List<SecureTicketAuthority> GetSecureTicketAuthorityUrls(List<PSObject> staObjects)
        {
            if (null == staObjects)
            {
                return new List<SecureTicketAuthority>();
            }

            return staObjects.Select(sta => new SecureTicketAuthority(
                    sta.GetStringValue("StaUrl"), 
                    sta.GetBoolValue("StaValidationEnabled"), 
                    sta.GetStringValue("StaValidationSecret"))).
                    ToList();
        }

        /// <summary>
        /// Copies only the ID and address. The same helper serves both the internal and external
        /// beacon lists of a service.
        /// </summary>
        public static BeaconDTO ExtractBeacon (PSObject psBeacon)
        {
            BeaconDTO beacon = new BeaconDTO()
                {
                    ID = psBeacon.GetStringValue("ID"),
                    Address = psBeacon.GetStringValue("Address"),
                };

            return beacon;
        }

        public static ServiceDTO ExtractService (PSObject psService)
        {
            if (psService == null)
            {
                return null;
            }

            // Beacons and gateway references are converted element by element in the order the
            // PowerShell object lists them. The service type goes through ExtractServiceType,
            // whose exception aborts the whole conversion.
            ServiceDTO service = new ServiceDTO
            {
                    ServiceRef = psService.GetStringValue("ServiceRef"),
                    ID = psService.GetStringValue("ID"),
                    Name = psService.GetStringValue("Name"),
                    Description = psService.GetStringValue("Description"),
                    ServiceType = ExtractServiceType(psService),
                    Address = psService.GetStringValue("Address"),
                    InternalBeacons = psService.GetValues<PSObject>("InternalBeacons").Select(ExtractBeacon).ToList(),
                    ExternalBeacons = psService.GetValues<PSObject>("ExternalBeacons").Select(ExtractBeacon).ToList(),
                    GatewayRefs = psService.GetValues<PSObject>("GatewayRefs").Select(ExtractGatewayRef).ToList(),
            };

            return service;
        }

        /// <summary>
        /// Translates the configuration ServiceType enum into the DTO ServiceType of the same name.
        /// They are distinct types, so each member is mapped explicitly rather than cast.
        /// </summary>
        private static ServiceType ExtractServiceType (PSObject psService)
        {
            var serviceType = psService.GetEnumValue<Obrotro.DeliveryServices.RoamingRecords.Configuration.ServiceType>("ServiceType");
            // For example, a configuration value of VPN maps to ServiceType.VPN. Any value other
            // than Store, VPN or MerchandisingServer is logged and then rejected.
            switch (serviceType)
            {
                case Obrotro.DeliveryServices.RoamingRecords.Configuration.ServiceType.Store:
                    return ServiceType.Store;
                case Obrotro.DeliveryServices.RoamingRecords.Configuration.ServiceType.VPN:
                    return ServiceType.VPN;
                case Obrotro.DeliveryServices.RoamingRecords.Configuration.ServiceType.MerchandisingServer:
                    return ServiceType.MerchandisingServer;
                default:
                    Logger.TraceError("[ExtractServiceType] Unable to convert config service type {0} to DTO", serviceType);
                    // The exception reports the unmapped value as its integer form, checked
                    // against the DTO enum type.
                    throw new InvalidEnumArgumentException(@"ServiceType", (int)serviceType, typeof(ServiceType));
            }
        }

        /// <summary>
        /// Keeps the referenced gateway ID and whether that gateway is the service's default.
        /// </summary>
        private static GatewayRefDto ExtractGatewayRef (PSObject gatewayRefPsObject)
        {
            var gatewayRef = new GatewayRefDto
            {
                RefId = gatewayRefPsObject.GetStringValue("RefId"),
                Default = gatewayRefPsObject.GetBoolValue("Default"),
            };

            return gatewayRef;
        }

        /// <summary>
        /// Reads the account's plain fields and enums, then converts its metadata and annotated
        /// services through the helpers below. A null account yields null.
        /// </summary>
        public static AccountDto ExtractAccount (PSObject psAccount)
        {
            if (psAccount == null)
            {
                return null;
            }

            var account = new AccountDto
                {
                    Id = psAccount.GetStringValue("Id"),
                    Name = psAccount.GetStringValue("Name"),
                    Description = psAccount.GetStringValue("Description"),
                    Published = psAccount.GetBoolValue("Published"),
                    UpdaterType = psAccount.GetEnumValue<UpdaterTypeDto>("UpdaterType"),
                    RemoteAccessType = psAccount.GetEnumValue<RemoteAccessTypeDto>("RemoteAccessType"),
                    MetaData = ExtractMetadata(psAccount.GetValue<PSObject>("Metadata")),
                    AnnotatedServices = psAccount.GetValues<PSObject>("AnnotatedServices").Select(ExtractAnnotatedService).ToList(),
                };

            return account;
        }

        /// <summary>
        /// Always returns a metadata object. When the input is null, the lists are not set here, so
        /// callers get an empty ServiceMetaDataDto rather than null.
        /// </summary>
        private static ServiceMetaDataDto ExtractMetadata (PSObject psMetadata)
        {
            var serviceMetaDataDto = new ServiceMetaDataDto();

            if (psMetadata != null)
            {
                // Plugins are plain strings, while trust settings and simple properties are nested
                // objects converted by their own helpers.
                serviceMetaDataDto.Plugins = psMetadata.GetValues<string>("Plugins").ToList();
                serviceMetaDataDto.TrustSettings = psMetadata.GetValues<PSObject>("TrustSettings").Select(ExtractTrustSetting).ToList();
                serviceMetaDataDto.SimpleProperties = psMetadata.GetValues<PSObject>("SimpleProperties").Select(ExtractSimpleProperty).ToList();
            }

            return serviceMetaDataDto;
        }

        /// <summary>
        /// Pairs a trust setting name with its value read as a TrustValueDto enum.
        /// </summary>
        private static TrustSettingDto ExtractTrustSetting (PSObject psTrustSetting)
        {
            var trustSetting = new TrustSettingDto
                {
                    Name = psTrustSetting.GetStringValue("Name"),
                    Value = psTrustSetting.GetEnumValue<TrustValueDto>("Value"),
                };

            return trustSetting;
        }

        /// <summary>
        /// Both the name and the value are read as strings, with no type conversion.
        /// </summary>
        private static SimplePropertyDto ExtractSimpleProperty (PSObject psSimpleProperty)
        {
            var simpleProperty = new SimplePropertyDto
                {
                    Name = psSimpleProperty.GetStringValue("Name"),
                    Value = psSimpleProperty.GetStringValue("Value"),
                };

            return simpleProperty;
        }

        /// <summary>
        /// Each annotated service carries its own metadata, converted the same way as the
        /// account's. A null Metadata value therefore gives empty metadata rather than null.
        /// </summary>
        private static AnnotatedServiceDto ExtractAnnotatedService (PSObject psAnnotatedService)
        {
            var annotatedService = new AnnotatedServiceDto
                {
                    ServiceRef = psAnnotatedService.GetStringValue("ServiceRef"),
                    MetaData = ExtractMetadata(psAnnotatedService.GetValue<PSObject>("Metadata")),
                };

            return annotatedService;
        }
    }
}
