using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the server settings for the WebReceiver service.
    /// </summary>
    public class ServerSettings : IConfigObject
    {
        /// <summary>
        /// Identifies the authentication settings for the WebReceiver service.
        /// </summary>
        public AuthenticationMethods Authentication { get; set; }

        /// <summary>
        /// Identifies the communication settings for the WebReceiver service.
        /// </summary>
        public Communication Communication { get; set; }

        /// <summary>
        /// Identifies the settings for the WebReceiver resources services.
        /// </summary>
        public ResourcesService ResourcesService { get; set; }

        /// <summary>
        /// Identifies the application shortcuts settings for the WebReceiver services.
        /// </summary>
        public AppShortcutsServer ApplicationShortcuts { get; set; }

        /// <summary>
        /// Identifies the discovery services for store/site import.
        /// Set from app.config
        /// </summary>
        public DiscoveryService DiscoveryService { get; set; }

        /// <summary>
        /// Identifies whether StrictTransportSecurity is enabled or disabled
        /// </summary>
        public StrictTransportSecurity StrictTransportSecurity { get; set; }

        /// <summary>
        /// Identifies a collection of featured application groups
        /// </summary>
        public FeaturedAppGroups FeaturedAppGroups { get; set; }

        /// <summary>
        /// Creates every child object so Clone can call Clone on each one without a null check.
        /// </summary>
        public ServerSettings()
        {
            this.Authentication = new AuthenticationMethods();
            this.Communication = new Communication();
            this.ResourcesService = new ResourcesService();
            this.ApplicationShortcuts = new AppShortcutsServer();
            this.DiscoveryService = new DiscoveryService();
            this.StrictTransportSecurity = new StrictTransportSecurity(); 
            this.FeaturedAppGroups = new FeaturedAppGroups();
        }

        /// <summary>
        /// Clones each child, including the featured groups; their clone goes back through
        /// InsertItem, so a group that passes those checks passes them again.
        /// </summary>
        public ServerSettings Clone()
        {
            var clone = new ServerSettings
                            {
                                ApplicationShortcuts = this.ApplicationShortcuts.Clone(), 
                                Authentication = this.Authentication.Clone(),
                                Communication = this.Communication.Clone(),
                                ResourcesService = this.ResourcesService.Clone(),
                                StrictTransportSecurity = this.StrictTransportSecurity.Clone(),
                                DiscoveryService = this.DiscoveryService.Clone(),
                                FeaturedAppGroups = this.FeaturedAppGroups.Clone()
                            };
            return clone;
        }
    }

}
