/*
 * Supplies validators for RADE request data. A static constructor fills one map from field names
 * to regular expressions, and CreateValidator hands that map to a new XmlMessageRegexValidator.
 * Because the map is built once and shared by every validator, it must not be changed after the
 * type is initialized.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.obrotro.wing.core.xmlclient.util;

namespace Obrotro.DeliveryServices.WING.Rade
{
    /// <summary>
    /// Assembles XML Message RegEx validators for RADE imaginations data. Create instances of <see cref="XmlMessageRegexValidator"/>.
    /// </summary>
    public class WingRadeRequestValidatorFactory
    {
        /// <summary>
        /// Anchored limit of 0 to 512 characters, so an empty value also matches, while a value
        /// containing a newline fails because '.' does not match one.
        /// </summary>
        private const string MaxLength512 = "^.{0,512}$";
        private const string NtOrUnixOnly = "^(NT|UNIX)$";
        private const string OnlineOrOfflineOnly = "^(online|offline)$";
        private const string UriOnly = "^uri$";
        /// <summary>
        /// Accepts only letters, digits, '+', '/' and '=', at most 512 of them, and also the empty
        /// string.
        /// </summary>
        private const string LettersDigitsMaxLength512 = "^[a-zA-Z0-9+/=]{0,512}$";
        private const string WIFarmOrIMAHostId = "(WIFarm|IMAHostId)";
        private const string AnyCharMaxLength512 = ".{1,512}";
        private const string MaxRepetitions32 = "{0,32}";
        /// <summary>
        /// Expands to ^(((WIFarm|IMAHostId):.{1,512}){0,32})(WIFarm|IMAHostId):.{1,512}$. A value
        /// is one final prefix:value pair preceded by up to 32 more, with no separator between
        /// them, so "WIFarm:abc" matches and "abc" does not.
        /// </summary>
        private const string RouteSpecifier = "^((" + WIFarmOrIMAHostId + ":" + AnyCharMaxLength512 + ")" + MaxRepetitions32 + ")" + WIFarmOrIMAHostId + ":" + AnyCharMaxLength512 + "$";

        private static readonly Dictionary<string, Regex> RadeRegexMap = new Dictionary<string, Regex>();

        //
        // NOTE: validator creation is done once during static initialization; hence, the RegEx configurations must be immutable
        //
        static WingRadeRequestValidatorFactory()
        {
            // The dictionary uses its default case-sensitive comparer, so lower-case keys such as
            // "type" and "addresstype" must stay exactly as written.
            RadeRegexMap["AppId"] = new Regex(MaxLength512);
            RadeRegexMap["ClientId"] = new Regex(MaxLength512);
            RadeRegexMap["ClientName"] = new Regex(MaxLength512);
            RadeRegexMap["Domain"] = new Regex(MaxLength512);
            RadeRegexMap["type"] = new Regex(NtOrUnixOnly);
            RadeRegexMap["FName"] = new Regex(MaxLength512);
            RadeRegexMap["InName"] = new Regex(MaxLength512);
            RadeRegexMap["LicenseType"] = new Regex(OnlineOrOfflineOnly);
            RadeRegexMap["Reason"] = new Regex(MaxLength512);
            RadeRegexMap["Routing"] = new Regex(RouteSpecifier);
            RadeRegexMap["SessionId"] = new Regex(MaxLength512);
            RadeRegexMap["ServerAddress"] = new Regex(MaxLength512);
            RadeRegexMap["addresstype"] = new Regex(UriOnly);
            RadeRegexMap["Ticket"] = new Regex(LettersDigitsMaxLength512);
            RadeRegexMap["UserName"] = new Regex(MaxLength512);
        }
        private WingRadeRequestValidatorFactory() { }

        #region Validator Factory

        /// <summary>
        /// Creates and XmlMessageValidator instance that can validate many Wing NetOps request messages.
        /// </summary>
        /// <returns>XML message validator</returns>
        public static XmlMessageValidator CreateValidator()
        {
            // Each call builds a new validator over the same static map.
            return new XmlMessageRegexValidator(RadeRegexMap);
        }

        #endregion
    }
}
