using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Result of <see cref="UrlValidator.Validate"/>. Callers written at different times name the
    /// same results differently, so the older names stand as aliases of the same values.
    /// </summary>
    public enum UrlValidatorResultCode
    {
        OK = 0,
        Ok = OK,
        NoError = OK,
        Success = OK,
        Acceptable = OK,
        Invalid,
        ContainsBadSyntax = Invalid,
        InvalidScheme,
        BadScheme = InvalidScheme,
        InvalidHost,
        IllegalHost = InvalidHost,
        UserInfoNotAllowed,
        QueryStringNotAllowed,
        DisallowedString = QueryStringNotAllowed,
        FragmentNotAllowed,
        DisallowedFragment = FragmentNotAllowed,
        PathNotAllowed,
        AlreadyInTheList
    }

    /// <summary>
    /// Validates absolute URLs: scheme, host, user info, query string, fragment, path and
    /// duplicates against a list of URLs already in use.
    /// </summary>
    public class UrlValidator
    {
        public UrlValidator()
        {
            AllowedSchemes = new[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps };
            AllowQueryString = true;
            AllowFragment = true;
        }

        public string[] AllowedSchemes { get; set; }

        public bool AllowQueryString { get; set; }

        public bool AllowFragment { get; set; }

        /// <summary>
        /// When set, a URL with a path other than "/" is refused.
        /// </summary>
        public bool ForceEmptyPath { get; set; }

        /// <summary>
        /// The URL being edited: it is not refused as a duplicate of itself.
        /// </summary>
        public string InitialUrl { get; set; }

        /// <summary>
        /// URLs already in use; a URL equal to one of them (ignoring case and a trailing '/') is refused.
        /// </summary>
        public IEnumerable<string> InvalidUrls { get; set; }

        public UrlValidatorResultCode Validate(string url)
        {
            Uri uri;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri))
                return UrlValidatorResultCode.Invalid;

            if (AllowedSchemes != null && !AllowedSchemes.Contains(uri.Scheme, StringComparer.OrdinalIgnoreCase))
                return UrlValidatorResultCode.InvalidScheme;

            if (uri.Host.Any(c => c > 127) || Uri.CheckHostName(uri.Host) == UriHostNameType.Unknown)
                return UrlValidatorResultCode.InvalidHost;

            if (!string.IsNullOrEmpty(uri.UserInfo))
                return UrlValidatorResultCode.UserInfoNotAllowed;

            if (!AllowQueryString && !string.IsNullOrEmpty(uri.Query))
                return UrlValidatorResultCode.QueryStringNotAllowed;

            if (!AllowFragment && !string.IsNullOrEmpty(uri.Fragment))
                return UrlValidatorResultCode.FragmentNotAllowed;

            if (ForceEmptyPath && uri.AbsolutePath != "/")
                return UrlValidatorResultCode.PathNotAllowed;

            if (InvalidUrls != null && !SameUrl(url, InitialUrl) && InvalidUrls.Any(existing => SameUrl(url, existing)))
                return UrlValidatorResultCode.AlreadyInTheList;

            return UrlValidatorResultCode.OK;
        }

        private static bool SameUrl(string first, string second)
        {
            return first != null && second != null &&
                   string.Equals(first.Trim().TrimEnd('/'), second.Trim().TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }
    }
}
