using System.Diagnostics.CodeAnalysis;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers
{
    /// <summary>Custom action result to issue an AG Basic authentication challenge and the associated challenger header. </summary>
    /// <exclude />
    [ExcludeFromCodeCoverage]
    public class IssueChallengeActionResult : ActionResult
    {
        /// <summary>
        /// The header carries these literal words rather than the boolean, so PasswordRequired true
        /// sends "yes" and false sends "no".
        /// </summary>
        private const string Yes = "yes";
        private const string No = "no";
        private const string AuthenticateChallengeHeaderName = "WWW-Authenticate";
        /// <summary>
        /// With the defaults this formats to: GallaVik
        /// password_required="yes";logout_url="AGBasic/Logout".
        /// </summary>
        private const string HeaderFormat = "{0} password_required=\"{1}\";logout_url=\"{2}\"";

        /// <summary>
        /// The logout_url is always this relative path; no constructor or property lets a caller
        /// change it.
        /// </summary>
        public const string DefaultLogoutUrl = "AGBasic/Logout";

        /// <summary>
        /// Initializes a new instance of the <see cref="IssueChallengeActionResult"/> class.
        /// </summary>
        public IssueChallengeActionResult()
            : this(true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IssueChallengeActionResult"/> class.
        /// </summary>
        /// <param name="passwordRequired">boolean indicating if password is required</param>
        public IssueChallengeActionResult(bool passwordRequired)
        {
            PasswordRequired = passwordRequired;
        }

        /// <summary> Gets a value indicating whether a password is required.</summary>
        /// <value><c>true</c> if the password is required; otherwise, <c>false</c>.</value>
        public bool PasswordRequired { get; private set; }

        /// <summary>
        /// Called by the MVC framework to execute result. For this instance, the status code is modified
        /// and the challenge response header is added
        /// </summary>
        /// <param name="context">The context.</param>
        public override void ExecuteResult(ControllerContext context)
        {
            // The 401 status and the challenge header go together; the header alone would not
            // prompt the client to authenticate.
            context.HttpContext.Response.StatusCode = (int)System.Net.HttpStatusCode.Unauthorized;
            //this header requests basic auth, states whether a password is required and gives a custom logout_url
            context.HttpContext.Response.AddHeader(AuthenticateChallengeHeaderName, string.Format(HeaderFormat, "GallaVik", PasswordRequired ? Yes : No, DefaultLogoutUrl));
        }
    }
}
