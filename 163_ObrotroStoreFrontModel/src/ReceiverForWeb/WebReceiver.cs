/*
 * Top-level settings for the web receiver, bundling the client and server settings trees with the
 * classic experience flag and session state values. The constructor builds both trees with their
 * default children. Clone deep-copies them by calling each subtree's own Clone.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class WebReceiver : IConfigObject
    {
        public ClientSettings ClientSettings { get; set; }

        public ServerSettings ServerSettings { get; set; }
        public bool ClassicReceiverExperience { get; set; }
        public int SessionStateTimeout { get; set; }

        public string SessionStateRedisConnectionString { get; set; }

        public WebReceiver()
        {
            ClientSettings = new ClientSettings();
            ServerSettings = new ServerSettings();
        }

        public WebReceiver Clone()
        {
            // Client and server settings are copied in depth. The flag, timeout and connection
            // string are values or immutable strings, so they are copied directly.
            var clone = new WebReceiver
                            {
                                ClientSettings = ClientSettings.Clone(),
                                ServerSettings = ServerSettings.Clone(),
                                ClassicReceiverExperience = ClassicReceiverExperience,
                                SessionStateTimeout = SessionStateTimeout,
                                SessionStateRedisConnectionString = SessionStateRedisConnectionString
                            };
            return clone;
        }

    }

}
