/*
 * Holds static checks for the gateway wizard's general settings: blank-string detection, a
 * canonical-form IP address check, URL validation with an optional HTTPS-only rule, and a combined
 * gateway-details check. The URL and details checks return a bool and report a resource-based,
 * user-facing message through an out parameter. ValidateGatewayDetails stops at the first failing
 * check, so only one message is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.CoreUtilities;
using System.Net;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using UrlValidator = Obrotro.DeliveryServices.Admin.Presentation.Model.UrlValidator;
using UrlValidationResult = Obrotro.DeliveryServices.Admin.Presentation.Model.UrlValidationResult;
namespace Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels
{

    public static class GeneralSettingsValidationHelper
    {
        /// <summary>
        /// Treats null, empty and whitespace-only strings alike, so "   " counts as empty.
        /// </summary>
        internal static bool IsEmptyString(string value)
        {
            return (value == null) || string.IsNullOrEmpty(value.Trim());
        }

        public static bool IsValidSubnetIPAddress(string ipAddress)
        {
            // Lowercasing first lets mixed-case hex input such as 2001:DB8::1 still match the
            // lowercase text that IPAddress.ToString produces. A null argument throws here.
            ipAddress = ipAddress.ToLowerInvariant();

            IPAddress addr = HostnameUtilities.ParseIpAddress(ipAddress);

            if (addr == null)
            {
                return false;
            }

            if (addr.IsIPv6Multicast || addr.IsIPv6LinkLocal)
            {
                return false;
            }

            //Address must be in Compressed form to match the NetScaler IP Address
            bool isCompressed = (ipAddress == addr.ToString());
            // The input must equal the parsed address printed back, so an expanded form like
            // 2001:db8:0:0:0:0:0:1 fails because it prints as 2001:db8::1.
            if (!isCompressed)
            {
                Logger.TraceInfo("IsValidSubnetIPAddress: {0} is not a compressed IP address. It should be {1}.", ipAddress, addr);
                return false;
            }

            return true;
        }

        /// <summary>
        /// invalidReason stays empty on success. An empty URL, and any failure other than a bad
        /// scheme, produce the generic invalid-URL message naming urlName. A scheme failure
        /// produces a message that lists the allowed schemes.
        /// </summary>
        internal static bool IsValidURL(string url, bool isHttpsOnly, string urlName, out string invalidReason)
        {
            invalidReason = string.Empty;

            if (IsEmptyString(url))
            {
                invalidReason =
                    string.Format(Resources.Error_GeneralSettings_InvalidURL,
                                  urlName);
                return false;
            }

            UrlValidator urlValidator = new UrlValidator();
            if (isHttpsOnly)
            {
                urlValidator.AllowedSchemes = new[] { Uri.UriSchemeHttps };
            }

            UrlValidationResult validationResult = urlValidator.Validate(url);

            bool isValidUrl = (validationResult == UrlValidationResult.Valid);

            if (!isValidUrl && validationResult == UrlValidationResult.InvalidScheme())
            {
                Logger.TraceInfo("IsValidURL: Invalid Reason: {0}", validationResult.InvalidReason);
                invalidReason = string.Format(Resources.Error_GeneralSettings_URL_Scheme_Must_Be_Https, urlName, GetValidSchemeList(urlValidator));
            }
            else if (!isValidUrl && validationResult != UrlValidationResult.InvalidScheme())
            {
                Logger.TraceInfo("IsValidURL: Invalid Reason: {0}", validationResult.InvalidReason);
                invalidReason = string.Format(Resources.Error_GeneralSettings_InvalidURL, urlName);
            }
            return isValidUrl;
        }

        /// <summary>
        /// Joins the allowed schemes by folding each one into the running list through a resource
        /// format. For https then http, the result is "https" formatted together with "http". No
        /// schemes yields an empty string.
        /// </summary>
        private static string GetValidSchemeList(UrlValidator urlValidator)
        {
            var schemeList = string.Empty;
            foreach (var scheme in urlValidator.AllowedSchemes)
            {
                if (!string.IsNullOrEmpty(schemeList))
                {
                    schemeList = string.Format(Resources.Error_GeneralSettings_UrlSchemes, schemeList,
                                               scheme);
                }
                else
                {
                    schemeList = scheme;
                }
            }
            return schemeList;
        }

        /// <summary>
        /// Checks run in this order: the name is not blank, the name passes
        /// PathUtilities.IsPathNameValid, the name is not already in use, and the address is a
        /// valid HTTPS URL. The first failure sets invalidReason and returns false. On success,
        /// invalidReason holds the empty string left by IsValidURL.
        /// </summary>
        internal static bool ValidateGatewayDetails(GatewayDTO gatewayDTO, List<string> gatewayNamesInUse, out string invalidReason)
        {
            //Name Not Blank
            if (IsEmptyString(gatewayDTO.Name))
            {
                invalidReason = Resources.Error_GeneralSettings_GatewayNameInvalid;
                return false;
            }

            //Name Valid
            if (!PathUtilities.IsPathNameValid(gatewayDTO.Name))
            {
                invalidReason = Resources.Error_GeneralSettings_GatewayNameInvalid;
                return false;
            }
            //Name is not in used.
            if (null != gatewayNamesInUse)
            {
                // Duplicate detection ignores case, so "Gateway1" clashes with an existing
                // "GATEWAY1". A null list skips this check entirely.
                if (gatewayNamesInUse.Any(gateway => gateway.Equals(gatewayDTO.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    invalidReason = Resources.Error_GeneralSettings_GatewayNameInUse;
                    return false;
                }
            }
            //Gateway URL Valid
            if (!IsValidURL(gatewayDTO.Address, true, Resources.Error_GeneralSettings_GatewayUrl_Invalid_FillerText, out invalidReason))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chooses the IPv6 or IPv4 message from a colon test alone, without parsing the address.
        /// </summary>
        private static string GetSubnetIPAddressInvalidReason(string ipAddress)
        {
            string invalidReason;
            if (IsIPv6Address(ipAddress))
            {
                invalidReason = Resources.Error_GeneralSettings_SubnetIPAddress_InvalidIPv6Address;
            }
            else
            {
                invalidReason = Resources.Error_GeneralSettings_SubnetIPAddress_InvalidIPv4Address;
            }
            return invalidReason;
        }

        private static bool IsIPv6Address(string ipAddress)
        {
            return ipAddress.Contains(":");
        }
    }
}
