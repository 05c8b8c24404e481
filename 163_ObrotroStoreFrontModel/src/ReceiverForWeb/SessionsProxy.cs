using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the URL's used to proxy requests regarding sessions.
    /// </summary>
    public class SessionsProxy : FormattedConfigObject
    {
        /// <summary>
        /// Identifies the resource information for a session.
        /// </summary>
        public string ListAvailableUrl { get; internal set; }

        /// <summary>
        /// Url for disconnecting a session.
        /// </summary>
        public string DisconnectUrl { get; internal set; }

        /// <summary>
        /// Url for logging off a session.
        /// </summary>
        public string LogoffUrl { get; internal set; }

        /// <summary>
        /// Copies the three URLs; their internal setters are reachable here because this code is
        /// inside the class.
        /// </summary>
        public SessionsProxy Clone()
        {
            return new SessionsProxy
                   {
                       DisconnectUrl = DisconnectUrl,
                       ListAvailableUrl = ListAvailableUrl,
                       LogoffUrl = LogoffUrl
                   };
        }
    }

}
