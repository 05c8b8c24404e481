using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Groups the sign-in, store proxy, plugin assistant, user interface and plugin settings for
    /// the client page.
    /// </summary>
    public class ClientSettings : IConfigObject
    {
        /// <summary>
        /// Identifies the AuthManager settings for the Web Client service.
        /// </summary>
        public AuthManager AuthManager { get; set; }

        /// <summary>
        /// Identifies the StoreProxy settings for the Web Client service.
        /// </summary>
        public StoreProxy StoreProxy { get; set; }

        /// <summary>
        /// Identifies the PluginAssitant settings for the Web Client service.
        /// </summary>
        public PluginAssistant PluginAssistant { get; set; }
        
        /// <summary>
        /// Identifies the Receiver representation settings for the Web Client service.
        /// </summary>
        public UserInterface UserInterface { get; set; }

        /// <summary>
        /// Identifies the Receiver representation plugins settings for the Web Client service.
        /// </summary>
        public ClientPlugins Plugins { get; set; }

        /// <summary>
        /// Creates every child object so Clone can dereference each one without a null check.
        /// </summary>
        public ClientSettings()
        {
            this.AuthManager = new AuthManager();
            this.StoreProxy = new StoreProxy();
            this.PluginAssistant = new PluginAssistant();
            this.UserInterface = new UserInterface();
            this.Plugins = new ClientPlugins();
        }

        /// <summary>
        /// Clones each child object, so the copy shares no settings objects with this instance.
        /// </summary>
        public ClientSettings Clone()
        {
            var clone = new ClientSettings()
                        {
                            AuthManager = this.AuthManager.Clone(),
                            PluginAssistant = this.PluginAssistant.Clone(),
                            StoreProxy = this.StoreProxy.Clone(),
                            UserInterface = this.UserInterface.Clone(),
                            Plugins = this.Plugins.Clone()
                        };
            return clone;
        }
    }

}
