/*
 * Holds three self-service settings: a base URL string and two flags for account unlock and
 * password reset. Each is read and written through a plain get/set pair with no validation. Until
 * they are set, the URL is null and both flags are false.
 */
namespace com.obrotro.wi.config
{
    public class AccountSelfServiceConfiguration
    {
        private string serviceBaseURL;
        private bool allowAccountUnlock;
        private bool allowPasswordReset;

        public string getServiceBaseURL()
        {
            return serviceBaseURL;
        }
        public void setServiceBaseURL(string u)
        {
            serviceBaseURL = u;
        }

        public bool getAllowAccountUnlock()
        {
            return allowAccountUnlock;
        }
        public void setAllowAccountUnlock(bool b)
        {
            allowAccountUnlock = b;
        }

        public bool getAllowPasswordReset()
        {
            return allowPasswordReset;
        }
        public void setAllowPasswordReset(bool b)
        {
            allowPasswordReset = b;
        }
    }
}
