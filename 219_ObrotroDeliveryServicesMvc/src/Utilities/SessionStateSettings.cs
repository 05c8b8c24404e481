using System.Web.Configuration;

namespace Obrotro.DeliveryServices.Mvc.Utilities
{
    /// <summary>
    /// The session state settings of the web application's configuration (system.web/sessionState).
    /// </summary>
    public class SessionStateSettings
    {
        public string SessionCookieName { get; set; }

        public static SessionStateSettings CreateFromConfiguration()
        {
            var section = (SessionStateSection)WebConfigurationManager.GetSection("system.web/sessionState");
            return new SessionStateSettings { SessionCookieName = section.CookieName };
        }
    }
}
