/*
 * Groups an account's redirect URL with its first-time-use and user-agent redirect lists. Both
 * lists are created in the constructor, so Clone and ToString read them without null checks.
 */
using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class AccountRedirection : IConfigObject
    {
        public Uri RedirectUrl { get; set; }
        public FtuRedirects FtuRedirects { get; set; }
        public UserAgentsRedirect UserAgentsRedirect { get; set; }

        public AccountRedirection()
        {
            FtuRedirects = new FtuRedirects();
            UserAgentsRedirect = new UserAgentsRedirect();
        }

        public AccountRedirection Clone()
        {
            // RedirectUrl is shared rather than copied, since a Uri cannot be changed after
            // creation. The two lists get fresh copies.
            return new AccountRedirection
            {
                RedirectUrl = RedirectUrl,
                FtuRedirects = FtuRedirects.Clone(),
                UserAgentsRedirect = UserAgentsRedirect.Clone()
            };
        }

        public override string ToString()
        {
            // A null RedirectUrl prints as empty text, and the lists appear only as counts.
            return string.Format("Redirect:{0}, FTU Redirects:{1}, UA Redirects:{2}", RedirectUrl != null ? RedirectUrl.AbsoluteUri : null, FtuRedirects.Count, UserAgentsRedirect.Count);
        }
    }
}
