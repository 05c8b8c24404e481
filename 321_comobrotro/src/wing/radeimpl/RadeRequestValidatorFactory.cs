/*
 * Chooses the kind of XmlMessageValidator that RadeServiceImpl takes. When
 * AdvancedRadeRequestValidation is on, it builds a regex validator keyed by XML tag name;
 * otherwise it returns one that accepts every message. The regex rules cap single-line text fields
 * at 512 characters with no control characters and limit a few tags to fixed values. They also
 * require Routing to start with a WIFarm or IMAHostId prefix.
 */
using com.obrotro.wing.config;
using com.obrotro.wing.core.xmlclient.util;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace com.obrotro.wing.radeimpl
{
    public class RadeRequestValidatorFactory
    {
        /// <summary>
        /// Create an XML message validator.
        /// </summary>
        /// <param name="globalConfig"></param>
        /// <param name="env"></param>
        /// <param name="errorMessage"></param>
        /// <returns>Newly created validator on success, otherwise null.</returns>
        public static XmlMessageValidator createValidator(GlobalConfiguration globalConfig, StaticEnvironmentAdaptor env, out string errorMessage)
        {
            // errorMessage comes back null from the regex path and empty from the accepting path.
            if (globalConfig.AdvancedRadeRequestValidation)
            {
                return CreateValidatorInternal(out errorMessage);
            }
            errorMessage = "";
            return new XmlMessageAcceptingValidator();
        }

        private static XmlMessageValidator CreateValidatorInternal(out string errorMessage)
        {
            errorMessage = null;

            var rules = GetRules();

            if (rules == null)
            {
                return null;
            }

            return new XmlMessageRegexValidator(rules);
        }

        /// <summary>
        /// Get a dictionary of RADE XML tag name to regexes.
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, Regex> GetRules()
        {
            // The excluded range \x00-\x1f covers ASCII control characters, including tab, CR and
            // LF, so values must fit on one line; an empty value also matches.
            const string singleLineRegex = @"^[^\x00-\x1f]{0,512}$";
            // The value must begin with WIFarm: or IMAHostId: and may hold from 1 to 33 such
            // prefixed segments, each with 1 to 512 characters of text. Because . also matches
            // commas, the comma-separated form that RadeServiceImpl splits fits inside these
            // segments.
            const string routingRegex = @"^((WIFarm|IMAHostId):.{1,512}){0,32}(WIFarm|IMAHostId):.{1,512}$";
            // Accepts the standard base64 alphabet with padding, up to 512 characters; an empty
            // value also matches.
            const string base64Regex = @"^[a-zA-Z0-9+/=]{0,512}$";

            return new Dictionary<string, Regex>
            {
                // Text fields with single line and max of 512 characters  
                { "AppId", new Regex(singleLineRegex) },
                { "ClientId", new Regex(singleLineRegex) },
                { "ClientName", new Regex(singleLineRegex) },
                { "Domain", new Regex(singleLineRegex) },
                { "type", new Regex(@"^(NT|UNIX)$") },
                { "FName", new Regex(singleLineRegex) },
                { "InName", new Regex(singleLineRegex) },
                { "LicenseType", new Regex(@"^(online|offline)$") },
                { "Reason", new Regex(singleLineRegex) },
                { "Routing", new Regex(routingRegex) },
                { "SessionId", new Regex(singleLineRegex) },
                { "ServerAddress", new Regex(singleLineRegex) },
                { "addresstype", new Regex("^uri$") },
                { "Ticket", new Regex(base64Regex) },
                { "UserName", new Regex(singleLineRegex) }
            };
        }

    }
}
