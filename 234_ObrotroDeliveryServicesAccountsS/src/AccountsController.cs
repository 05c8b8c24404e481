/*
 * Serves the configured accounts as an XML document of the roaming-accounts media type. The action
 * resolves the accounts configuration and hands it to a chain of overloaded ConvertToDto methods.
 * These map each account, its annotated service records, its metadata, trust settings and
 * properties into DTOs. When a cloud customer is registered, service addresses are moved onto its
 * storefront domain and feed products are added to service metadata. Each account carries a CRC32
 * hash of its fully built, serialized record.
 */
namespace Obrotro.DeliveryServices.AccountsService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.AccountsService.Contract;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Mvc.Controllers;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.Mvc.ModelBinders;
    using Obrotro.DeliveryServices.RoamingRecords.Configuration;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class AccountsController : BaseMvcController
    {
        /// <summary>
        /// Name of the property added to service-level metadata; its value is the comma-joined list
        /// of feed products.
        /// </summary>
        private const string ProductsProperty = "products";

        /// <summary>
        /// The Order values fix the filter sequence, so redirection is checked before any
        /// authentication filter runs, and a filter that sets a result stops the action from
        /// running.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get | HttpVerbs.Post)]
        [CheckForRedirection(Order = 1)]
        [AccountsAnonymousAuthentication(Order = 2)]
        [AccountsServiceUnauthenticated(Order = 3)]
        [ClaimsAuthRequired(Order = 4)]
        [AcceptResponseContentTypes("application/vnd.obrotro.roamingaccounts+xml", Order = 5)]
        [ControllerExceptionHandler(Order = 6)]
        public ActionResult Accounts(
            [ModelBinder(typeof(QueryStringFlagModelBinder))] bool summary)
        {
            var accountsConfiguration = ServiceLocation.GetInstance<AccountsServiceConfiguration>();
            // The summary flag is inverted into includeDetails: a request with the flag set gets
            // each account without its Details, while each account's hash still covers those
            // details.
            var dto = ConvertToDto(accountsConfiguration, !summary);
            return new XmlResult() { ContentType = "application/vnd.obrotro.roamingaccounts+xml", Data = dto };
        }
        
        private static AccountRecordsDto ConvertToDto(AccountsServiceConfiguration accountsConfig, bool includeDetails)
        {
            var dto = new AccountRecordsDto()
            {
                Accounts = accountsConfig.Accounts.Select(x => ConvertToDto(x, includeDetails)).ToList()
            };
            return dto;
        }

        private static AccountRecordDto ConvertToDto(AccountConfiguration accountConfig, bool includeDetails)
        {
            var dto = new AccountRecordDto
            {
                Id = accountConfig.Id,
                Name = accountConfig.Name,
                Description = accountConfig.Description,
                Published = accountConfig.Published,
                Details = new AccountDetailsDto
                    {
                        UpdaterType = ConvertToDto(accountConfig.UpdaterType),
                        AnnotatedServiceRecords = accountConfig.AnnotatedServiceDescriptions
                            .Select(ConvertToDto).ToList(),
                        Metadata = ConvertToDto(accountConfig.Metadata)
                    }
            };

            // The hash is taken after Details is fully built, including service addresses already
            // moved to the storefront domain, and before Details may be removed, so summary and
            // full responses report the same hash for an account.
            dto.ContentHash = GenerateContentHash(dto);

            if (!includeDetails)
            {
                dto.Details = null;
            }

            return dto;
        }

        private static string GenerateContentHash(AccountRecordDto dto)
        {
            var formattedXml = XmlFormatter<AccountRecordDto>.Format(dto);
            var contentHash = CRC32Calculator.GetCRC32Hash(formattedXml);
            // An account whose hash comes back null gets an empty string instead.
            return contentHash ?? "";
        }

        /// <summary>
        /// Account-level metadata uses the default false, so the products property is added only to
        /// the metadata of annotated service records. Null metadata or null member lists give
        /// empty, non-null lists.
        /// </summary>
        private static ServiceMetadataDto ConvertToDto(Metadata metadata, bool includeFeedProducts = false)
        {
            var dto = new ServiceMetadataDto
                {
                    Plugins = new List<string>(),
                    TrustSettings = new List<TrustSettingDto>(),
                    Properties = new List<SimplePropertyDto>()
                };
            if (metadata != null)
            {
                if (metadata.Plugins != null)
                {
                    dto.Plugins.AddRange(metadata.Plugins);
                }

                if (metadata.TrustSettings != null)
                {
                    dto.TrustSettings.AddRange(metadata.TrustSettings.Select(ConvertToDto));
                }

                if (metadata.Properties != null)
                {
                    dto.Properties.AddRange(metadata.Properties.Select(ConvertToDto));
                }

                var cloudCustomer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
                // Feed products are added only when a cloud customer is registered, the caller
                // asked for them, and the customer has at least one feed.
                if (cloudCustomer != null && includeFeedProducts && cloudCustomer.Feeds != null && cloudCustomer.Feeds.Any())
                {
                    // Null products are dropped and duplicates removed, so feeds with products A,
                    // null, A, B give the value "A,B"; if none remain, no property is added.
                    var feeds = cloudCustomer.Feeds
                        .Select(feed => feed.Product)
                        .WhereNotNull()
                        .Distinct()
                        .ToList();

                    if (feeds.Any())
                    {
                        var products = string.Join(",", feeds);
                        dto.Properties.Add(
                            new SimplePropertyDto
                                {
                                    Name = ProductsProperty,
                                    Value = products
                                });
                    }
                }
            }

            return dto;
        }

        private static TrustSettingDto ConvertToDto(TrustSetting trustSetting)
        {
            var dto = new TrustSettingDto
                {
                    Name = trustSetting.Name, Value = ConvertToDto(trustSetting.Value)
                };
            return dto;
        }

        private static TrustValueDto ConvertToDto(TrustValue trustValue)
        {
            // TrustValue.No maps to Untrusted and Yes to Trusted; every other value falls back to
            // Prompt.
            switch (trustValue)
            {
                case TrustValue.No:
                    return TrustValueDto.Untrusted;
                case TrustValue.Yes:
                    return TrustValueDto.Trusted;
                default:
                    return TrustValueDto.Prompt;
            }
        }

        private static SimplePropertyDto ConvertToDto(SDProperty property)
        {
            var dto = new SimplePropertyDto
                {
                  Name = property.Name,
                  Value = property.Value
                };
            return dto;
        }

        private static UpdaterTypeDto ConvertToDto(UpdaterType updaterType)
        {
            // None maps to Published and MerchandisingServer maps to Rollback; every other updater
            // type becomes Ico.
            switch (updaterType)
            {
                case UpdaterType.None:
                    return UpdaterTypeDto.Published;
                case UpdaterType.MerchandisingServer:
                    return UpdaterTypeDto.Rollback;
                default:
                    return UpdaterTypeDto.Ico;
            }
        }

        private static AnnotatedServiceRecordDto ConvertToDto(AnnotatedServiceDescription annotatedService)
        {
            var serviceRecord = annotatedService.ServiceRecord;
            var cloudCustomer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();

            if (cloudCustomer != null)
            {
                // Only the scheme and path of the configured address are kept. Host and port are
                // replaced by the storefront domain, and any query or fragment is dropped, because
                // only AbsolutePath is appended.
                var originalAddress = new Uri(serviceRecord.Address.Value);

                serviceRecord.Address.Value =  originalAddress.Scheme + Uri.SchemeDelimiter + cloudCustomer.StoreFrontDomain + originalAddress.AbsolutePath;

                // The SRID is recomputed from the lowercased new address, so it follows the
                // rewritten host and does not depend on letter case.
                serviceRecord.SRID = CRC32Calculator.GetCRC32Hash(serviceRecord.Address.Value.ToLower());
            }

            var dto = new AnnotatedServiceRecordDto
                {
                    ServiceRecord = serviceRecord,
                    Metadata = ConvertToDto(annotatedService.Metadata, true)
                };
            return dto;
        }
    }
}
