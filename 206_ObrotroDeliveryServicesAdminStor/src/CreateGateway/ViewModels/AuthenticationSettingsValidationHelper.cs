/*
 * Provides static checks for the gateway authentication page, each returning false together with a
 * localized reason. The building blocks are a whitespace-aware empty test, a subnet IP check and a
 * URL check. The subnet check rejects IPv6 multicast and link-local addresses and any text not in
 * canonical form. The URL check uses UrlValidator and can be limited to https.
 * ValidateGatewayAuthenticationDetails combines them. The IP address rule depends on the access
 * gateway version, and the callback URL rule depends on the logon type, except for a 5.x
 * AccessController gateway, which skips it.
 */
using System;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels
{
    using Obrotro.DeliveryServices.Admin.Presentation.Model;

    public class AuthenticationSettingsValidationHelper
    {
        internal static bool IsEmptyString (string value)
        {
            // Whitespace-only text counts as empty: "   " trims to "" and yields true.
            return value == null || string.IsNullOrEmpty(value.Trim());
        }

        private static bool IsValidSubnetIPAddress (string ipAddress)
        {
            // Lowercasing first means letter case alone cannot make the later comparison with the
            // parsed address's string form fail.
            ipAddress = ipAddress.ToLowerInvariant();
            var ipAddressInstance = HostnameUtilities.ParseIpAddress (ipAddress);            

            // Text that does not parse as an address is rejected outright.
            if (ipAddressInstance == null) return false;

            if (ipAddressInstance.IsIPv6Multicast || ipAddressInstance.IsIPv6LinkLocal) return false;

            // The input must equal the parsed address's own string form. For example,
            // "2001:db8:0:0:0:0:0:1" parses but prints as "2001:db8::1", so it is rejected and the
            // expected form is traced.
            var isCompressedIPAddress = ipAddress == ipAddressInstance.ToString();
            if (!isCompressedIPAddress)
            {
                Logger.TraceInfo("IsValidSubnetIPAddress: {0} is not a compressed IP address. It should be {1}.", ipAddress, ipAddressInstance);
                return false;
            }
            
            return true;
        }

        internal static bool IsValidURL (string url, bool isHttpsOnly, string urlName, out string invalidReason)
        {
            // On success the out reason stays an empty string.
            invalidReason = string.Empty;

            if (IsEmptyString(url))
            {
                invalidReason = string.Format(Resources.Error_GeneralSettings_InvalidURL, urlName);
                return false;
            }
            
            var urlValidator = new UrlValidator();
            // The allowed schemes are narrowed to https only when requested. Otherwise the
            // validator keeps its own defaults.
            if (isHttpsOnly)
            {
                urlValidator.AllowedSchemes = new[] { Uri.UriSchemeHttps };
            }

            var validationResult = urlValidator.Validate(url);
            var isValidString = validationResult == UrlValidationResult.Valid;

            // A scheme failure produces a message naming the allowed schemes. Any other failure
            // produces the generic invalid-URL message for urlName.
            if (!isValidString && validationResult == UrlValidationResult.InvalidScheme())
            {
                Logger.TraceInfo("IsValidURL: Invalid Reason: {0}", validationResult.InvalidReason);

                invalidReason = string.Format(Resources.Error_GeneralSettings_URL_Scheme_Must_Be_Https, urlName, GetValidSchemeList(urlValidator));
            }
            else if (!isValidString && validationResult != UrlValidationResult.InvalidScheme())
            {
                Logger.TraceInfo("IsValidURL: Invalid Reason: {0}", validationResult.InvalidReason);

                invalidReason = string.Format(Resources.Error_GeneralSettings_InvalidURL, urlName);
            }

            return isValidString;
        }

        private static string GetValidSchemeList(UrlValidator urlValidator)
        {
            var result = string.Empty;
            // Schemes are folded left through the format resource. With [a, b, c] the result is
            // Format(Format(a, b), c). A single scheme is returned as is, and an empty list gives
            // "".
            foreach (var scheme in urlValidator.AllowedSchemes)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result = string.Format(Resources.Error_GeneralSettings_UrlSchemes, result, scheme);
                }
                else
                {
                    result = scheme;
                }
            }

            return result;
        }

        internal static bool ValidateGatewayAuthenticationDetails(GatewayDTO gatewayDTO, out string invalidReason)
        {
            invalidReason = "";

            switch (gatewayDTO.AccessGatewayVersion)
            {
                case AccessGatewayVersion.Version9x:
                    {
                        // For 9.x the address is required and must also pass the subnet check.
                        if (IsEmptyString(gatewayDTO.IPAddress))
                        {
                            invalidReason = Resources.Error_GeneralSettings_GatewayInternalIPAddressRequired;
                            return false;
                        }

                        if (!IsValidSubnetIPAddress(gatewayDTO.IPAddress))
                        {
                            invalidReason = GetSubnetIPAddressInvalidReason(gatewayDTO.IPAddress);
                            return false;
                        }
                    }
                    break;

                case AccessGatewayVersion.Version10_0_69_4:
                    {
                        if (!IsEmptyString(gatewayDTO.IPAddress) && !IsValidSubnetIPAddress(gatewayDTO.IPAddress))
                        {
                            invalidReason = GetSubnetIPAddressInvalidReason(gatewayDTO.IPAddress);
                            return false;
                        }
                    }
                    break;
            }

            // The callback URL rules are skipped only for a 5.x gateway deployed as
            // AccessController.
            if (!(gatewayDTO.AccessGatewayVersion == AccessGatewayVersion.Version5x && gatewayDTO.DeploymentType == DeploymentMode.AccessController))
            {
                // This variable is true when a callback URL is present.
                var isEmptyCallbackUrl = !IsEmptyString(gatewayDTO.CallbackURL);
                // A callback URL supplied with any logon other than Domain or RSA is rejected.
                // With Domain or RSA an absent URL passes, and a present one must be a valid URL
                // of any scheme.
                if (gatewayDTO.Logon != LogonType.Domain &&
                    gatewayDTO.Logon != LogonType.RSA &&
                    !isEmptyCallbackUrl)
                {
                    invalidReason = string.Format(Resources.Error_GeneralSettings_InvalidURL, Resources.Error_GeneralSettings_CallbackUrl_Invalid_FillerText);
                    return false;
                }

                if (isEmptyCallbackUrl && !IsValidURL (gatewayDTO.CallbackURL, false, Resources.Error_GeneralSettings_CallbackUrl_Invalid_FillerText, out invalidReason))
                {
                    return false;
                }
            }

            return true;
        }

        static string GetSubnetIPAddressInvalidReason(string ipAddress)
        {
            // Any colon marks the text as IPv6 and selects the IPv6 message. All other text gets
            // the IPv4 message.
            if (IsIPv6Address(ipAddress))
            {
                return Resources.Error_GeneralSettings_SubnetIPAddress_InvalidIPv6Address;
            }

            return Resources.Error_GeneralSettings_SubnetIPAddress_InvalidIPv4Address;
        }

        static bool IsIPv6Address(string ipAddress)
        {
            return ipAddress.Contains(":");
        }
    }
}
