namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    using Obrotro.DeliveryServices.Admin.Presentation.Properties;
    using System;
    using System.Linq;

    /// <summary>
    /// Represents the result of URL validation
    /// </summary>
    public class UrlValidationResult
    {
        /// <summary>
        /// Url validation result codes
        /// </summary>
        private enum UrlValidationResultCode
        {
            /// <summary>
            /// Valid url
            /// </summary>
            Valid = 0,

            /// <summary>
            /// Invalid url (nothing else can be determined)
            /// </summary>
            Invalid,

            /// <summary>
            /// Url must not contains a query string
            /// </summary>
            QueryStringNotAllowed,

            /// <summary>
            /// Url must not include a fragment
            /// </summary>
            FragmentNotAllowed,

            /// <summary>
            /// URL is already in the list
            /// </summary>
            AlreadyInTheList,

            /// <summary>
            /// URL must not include a path
            /// </summary>
            PathNotAllowed,

            /// <summary>
            /// Invalid url scheme (some allowed schemes can be used instead)
            /// </summary>
            InvalidScheme,

            /// <summary>
            /// URL must not include user info
            /// </summary>
            UserInfoNotAllowed,

            /// <summary>
            /// URL hostname is invalid
            /// </summary>
            InvalidHost,

            /// <summary>
            /// URL is not one that is reachable from outside (an external address)
            /// </summary>
            NotIncludedExternally
        }

        /// <summary>
        /// Valid carries an empty message, so InvalidReason is empty rather than null for a valid
        /// URL.
        /// </summary>
        public static readonly UrlValidationResult Valid = new UrlValidationResult(UrlValidationResultCode.Valid, string.Empty);
        public static readonly UrlValidationResult Invalid =
             new UrlValidationResult(UrlValidationResultCode.Invalid,
                                     Resources.UrlValidator_Validate_please_enter_a_valid_url);
        public static readonly UrlValidationResult InvalidHost =
             new UrlValidationResult(UrlValidationResultCode.InvalidHost,
                                     Resources.UrlValidator_Validate_The_URL_host_must_only_contain_ascii);
        /// <summary>
        /// UserInfoNotAllowed, QueryStringNotAllowed and FragmentNotAllowed show the same generic
        /// message as Invalid. They still compare unequal to it because their codes differ.
        /// </summary>
        public static readonly UrlValidationResult UserInfoNotAllowed =
            new UrlValidationResult(UrlValidationResultCode.UserInfoNotAllowed,
                                    Resources.UrlValidator_Validate_please_enter_a_valid_url);
        public static readonly UrlValidationResult QueryStringNotAllowed =
            new UrlValidationResult(UrlValidationResultCode.QueryStringNotAllowed,
                                    Resources.UrlValidator_Validate_please_enter_a_valid_url);
        public static readonly UrlValidationResult FragmentNotAllowed =
            new UrlValidationResult(UrlValidationResultCode.FragmentNotAllowed,
                                    Resources.UrlValidator_Validate_please_enter_a_valid_url);
        public static readonly UrlValidationResult PathNotAllowed =
            new UrlValidationResult(UrlValidationResultCode.PathNotAllowed,
                                    Resources.UrlValidator_Validate_The_URL_must_not_include_a_path);
        public static readonly UrlValidationResult NotIncludedExternally =
            new UrlValidationResult(UrlValidationResultCode.NotIncludedExternally,
                                    Resources.UrlValidator_Validate_please_enter_a_valid_url);

        /// <summary>
        /// Gets the result code.
        /// </summary>
        /// <value>The result code.</value>
        private UrlValidationResultCode ResultCode { get; set; }

        /// <summary>
        /// Gets the invalid reason.
        /// </summary>
        /// <value>The invalid reason.</value>
        public string InvalidReason { get; private set; }

        /// <summary>
        /// Returns the result indicating that the url is already there
        /// </summary>
        /// <param name="existingUrl"></param>
        /// <returns></returns>
        public static UrlValidationResult AlreadyInTheList(string existingUrl)
        {
            // A new instance on every call, with the URL placed into the message. It compares
            // equal to any other AlreadyInTheList result whatever URL it holds.
            return new UrlValidationResult(UrlValidationResultCode.AlreadyInTheList, String.Format(Resources.UrlValidator_Validate_The_URL_you_have_specified_is_already_in_the_list, existingUrl));
        }

        /// <summary>
        /// Returns the result indicating that scheme is incorrect
        /// </summary>
        /// <returns></returns>
        public static UrlValidationResult InvalidScheme()
        {
            // Uses http and https as the allowed schemes when none are given.
            return InvalidScheme(new[] { System.Uri.UriSchemeHttp, System.Uri.UriSchemeHttps });
        }

        /// <summary>
        /// Returns the result indicating that scheme is incorrect
        /// </summary>
        /// <param name="schemes">Allowed schemes</param>
        /// <returns></returns>
        public static UrlValidationResult InvalidScheme(System.Collections.Generic.IEnumerable<string> schemes)
        {
            // schemes must not be null. The names are joined with the resource separator into the
            // message, e.g. {"http","https"} becomes "http" + separator + "https".
            string reasonMessage = String.Format(Resources.UrlValidator_Validate_The_URL_scheme_must_be_one_of_the_following, String.Join(Resources.ListStringItemSeparator, schemes.ToArray()));
            return new UrlValidationResult(UrlValidationResultCode.InvalidScheme, reasonMessage);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlValidationResult" /> class.
        /// </summary>
        /// <param name="resultCode">The result code.</param>
        /// <param name="invalidReason">The invalid reason.</param>
        private UrlValidationResult(UrlValidationResultCode resultCode, string invalidReason)
        {
            ResultCode = resultCode;
            InvalidReason = invalidReason;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///     <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var urlValidationResult = obj as UrlValidationResult;
            if (urlValidationResult == null)
            {
                return false;
            }
            return ResultCode == urlValidationResult.ResultCode;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the code alone, to agree with Equals.
            return ResultCode.GetHashCode();
        }

        public static bool operator ==(UrlValidationResult res1, UrlValidationResult res2)
        {
            // Two null references are equal. Null and a result are not.
            if (ReferenceEquals(res1, res2))
            {
                return true;
            }

            if (ReferenceEquals(res1, null) || ReferenceEquals(res2, null))
            {
                return false;
            }

            return res1.Equals(res2);
        }

        public static bool operator !=(UrlValidationResult res1, UrlValidationResult res2)
        {
            return !(res1 == res2);
        }

        /// <summary>
        /// Gives the code name, not the message. InvalidReason is the text for display.
        /// </summary>
        public override string ToString()
        {
            return ResultCode.ToString();
        }
    }
}
