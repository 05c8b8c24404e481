/*
 * Builds an AccountsServiceConfiguration from a RoamingRecordsSection read at SectionPath, or at
 * the default path when SectionPath is null. Parsing runs in dependency order. Gateways are
 * indexed by ID first. Service records are then converted into discovery serviceListType objects
 * using that index. Accounts are built last, with their annotated services resolved against the
 * service records by reference. Any exception raised during parsing is traced and rethrown to the
 * caller of Create.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.RoamingRecords.Configuration;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
using Obrotro.DeliveryServices.Web.Route.Configuration;

namespace Obrotro.DeliveryServices.AccountsService
{
    /// <summary>
    /// Parser for RoamingRecords configuration in web.config file
    /// </summary>
    public class AccountsServiceConfigurationParser
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Default path of the section in web.config
        /// </summary>
        public static readonly string DefaultSectionPath = @"obrotro.deliveryservices/roamingRecords";

        /// <summary>
        /// Section path to use
        /// </summary>
        public string SectionPath { get; set; }

        /// <summary>
        /// Create an <see cref="AccountsServiceConfiguration"/> from a <see cref="ConfigurationSection"/>
        /// </summary>
        /// <returns>An <see cref="AccountsServiceConfiguration"/> from a <see cref="ConfigurationSection"/></returns>
        public AccountsServiceConfiguration Create()
        {
            // Get the section itself, as a RoamingRecordsSection.
            var roamingSection = GetSection<RoamingRecordsSection>(SectionPath ?? DefaultSectionPath);
            tracer.WriteVerbose("roamingrecords section: {0}", roamingSection);

            // Only an error is traced here and execution continues. A null section therefore
            // reaches ParseSection, and the exception it raises is traced and rethrown by the
            // catch below.
            if (roamingSection == null)
            {
                tracer.WriteError("Failed to find roaming configuration");
            }
            try
            {
                return ParseSection(roamingSection);
            }
            catch (Exception ex)
            {
                tracer.WriteError("Failed to parse roaming section: {0}", ex);
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }

        private static AccountsServiceConfiguration ParseSection(RoamingRecordsSection roamingSection)
        {
            // Duplicate or null gateway IDs make ToDictionary throw, which fails the whole parse.
            var gatewaysById = roamingSection.Gateways.OfType<GatewayElement>().ToDictionary(gw => gw.ID);
            // Each service record is converted once and keyed by ServiceRef, so accounts that
            // refer to the same ServiceRef share one object. Duplicate ServiceRef values also make
            // ToDictionary throw.
            var servicesByRef = roamingSection.ServiceRecords.Cast<ServiceRecordElement>().Select(sr => new { ServiceRef = sr.ServiceRef, ServiceRecord = ParseServiceRecord(sr, gatewaysById) }).ToDictionary(x => x.ServiceRef, x => x.ServiceRecord);

            // Accounts keep the order in which they appear in the configuration section.
            var stateServiceProviders = new AccountsServiceConfiguration
            {
               Accounts = roamingSection.Accounts.Cast<AccountElement>().Select(accountElement => ParseAccountElement(accountElement, servicesByRef)).ToList(),
            };

            return stateServiceProviders;
        }

        private static AccountConfiguration ParseAccountElement(AccountElement accountElement, Dictionary<string, serviceListType> servicesByRef)
        {
            var result = new AccountConfiguration
            {
                Id = accountElement.Id,
                Name = accountElement.Name,
                Description = accountElement.Description,
                Published = accountElement.Published,
                UpdaterType = accountElement.UpdaterType,
                RemoteAccessType = accountElement.RemoteAccessType,
                AnnotatedServiceDescriptions = ParseAnnotatedServiceDesciptionElements(accountElement.AnnotatedServices, servicesByRef),
                Metadata = ParseMetadata(accountElement.Metadata),
            };

            return result;
        }

        private static List<AnnotatedServiceDescription> ParseAnnotatedServiceDesciptionElements(AnnotatedServiceRecordElementCollection annotatedServiceRecordelements, Dictionary<string, serviceListType> servicesByRef)
        {
            return annotatedServiceRecordelements.Cast<AnnotatedServiceRecordElement>().Select(asre => ParseAnnotatedServiceRecordElement(asre, servicesByRef)).ToList();
        }

        private static AnnotatedServiceDescription ParseAnnotatedServiceRecordElement(AnnotatedServiceRecordElement element, Dictionary<string, serviceListType> servicesByRef)
        {
            var result = new AnnotatedServiceDescription
            {
                ServiceRecord = servicesByRef.GetOrDefault(element.ServiceRef),
                Metadata = ParseMetadata(element.Metadata),
            };

            return result;
        }

        private static Metadata ParseMetadata(MetadataElement metadataElement)
        {
            // A missing metadata element yields null Metadata, not an empty object.
            // AccountsAnonymousAuthenticationAttribute checks for that null.
            Metadata metadata = null;
            if (metadataElement != null)
            {
                metadata = new Metadata
                {
                    Plugins = metadataElement.Plugins.Entries().Select(p => p.Name).ToList(),
                    TrustSettings = metadataElement.TrustSettings.Entries().Select(ParseTrustSetting).ToList(),
                    Properties = metadataElement.SimpleProperties.Entries().Select(ParseSDProperty).ToList(),
                };
            }

            return metadata;
        }

        private static SDProperty ParseSDProperty(SimplePropertyElement propertyElement)
        {
            return new SDProperty
            {
               Name = propertyElement.Name,
               Value = propertyElement.Value
            };
        }

        private static TrustSetting ParseTrustSetting(TrustSettingElement trustSettingElement)
        {
            return new TrustSetting
            {
                Name = trustSettingElement.Name,
                Value = trustSettingElement.Value
            };
        }

        private static serviceListType ParseServiceRecord(ServiceRecordElement serviceRecord, Dictionary<string, GatewayElement> gatewaysById)
        {
            return new serviceListType
            {
                Address = new addressType {Value = serviceRecord.Address},
                Name = serviceRecord.Name,
                Beacons = new beaconListType {Internal = ToBeaconAddresses(serviceRecord.Beacons.Internal), External = ToBeaconAddresses(serviceRecord.Beacons.External)},
                Gateways = ToGateways(serviceRecord.GatewayRefs.OfType<GatewayRefElement>().ToList(), gatewaysById),
                LocalisedServiceDescriptions = new[] {new localisedStringType {lang = "en", Value = serviceRecord.Description}},
                SRID = serviceRecord.ID,
                type = serviceRecord.ServiceType.ToString(),
            };
        }

        private static gatewayType[] ToGateways(List<GatewayRefElement> gatewayRefs, Dictionary<string, GatewayElement> gatewaysById)
        {
            // With no gateway references, or no declared gateways at all, the service gets null
            // Gateways rather than an empty array.
            if (gatewayRefs.IsNullOrEmpty() || gatewaysById.IsNullOrEmpty())
            {
                return null;
            }

            var refsWithDetails = gatewayRefs.Select(gatewayRef => new { Ref = gatewayRef, Details = gatewaysById.GetOrDefault(gatewayRef.RefId) });

            // References whose RefId matches no declared gateway are dropped without notice, and
            // each reference's Default flag is carried onto the gateway it resolves to. Example:
            // references A (default) and B, with only A declared, give one gateway, marked
            // default.
            return refsWithDetails.Where(x => x.Details != null).Select(x => ToGateway(x.Details, x.Ref.Default)).ToArray();
        }

        private static gatewayType ToGateway(GatewayElement gateway, bool isDefault)
        {
            return new gatewayType
            {
                Auth = DiscoveryDtoUtilities.GetGatewayAuthType(EnumParser<authType>.Parse(gateway.Auth), EnumParser<authType>.Parse(gateway.SmartCardFallback)),
                Default = isDefault,
                Edition = EnumParser<editionType>.Parse(gateway.Edition),
                Location = gateway.Location.Path,
                Name = gateway.Name,
                RewriteMode = EnumParser<rewriteModeType>.Parse(gateway.RWMode),
            };
        }

        private static string[] ToBeaconAddresses(BeaconElementCollection beacons)
        {
           // A null beacon collection gives a null array. Otherwise each beacon contributes its
           // location path, in order.
           return beacons == null ? null : beacons.Cast<BeaconElement>().Select(beacon => beacon.Location.Path).ToArray();
        }

        private static T GetSection<T>(string sectionName) where T : class
        {
            var section = ConfigurationUtil.GetSection(sectionName);
            tracer.WriteVerbose("Section at path '{0}' : {1}", sectionName, section);

            // The as cast yields null when the section is missing or of another type, and Create
            // then reports that null.
            var result = section as T;
            tracer.WriteVerbose("Cast to desired type({1}): {0}", result, typeof(T).Name);
            return result;
        }
    }
}
