using System;
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the settings for an HTML5 launch of a resource.
    /// <example>
    ///     <pluginassistant>
    ///         <html5 enabled=“Off” />
    ///     </pluginassistant>
    /// </example>
    /// </summary>
    public class Html5 : FormattedConfigObject
    {
        /// <summary>
        /// Defines whether the HTML5 launch option should be enabled or disabled 
        /// A ClientMode of Off, disables HTML5 launches completely. A ClientMode of 
        ///On, indicates that a native client (Obrotro Receiver) should be preferred to 
        ///deliver the resource. A ClientMode of OnByDefault the resource will be 
        ///launched directly via the HTML5 plugin, but will be configured by the user 
        ///to use their native client.
        /// </summary>
        public Html5ClientMode Enabled { get; set; }

        /// <summary>
        /// A list of supported platforms for Html5 launch of a resource.
        /// </summary>
        public string Platforms { get; set; }

        /// <summary>
        /// The direct link to the Html5 launch of a resource page
        /// </summary>
        public string LaunchUrl { get; internal set; }

        /// <summary>
        /// The default set of launch preferences for when the user has not set any 
        /// preferences.
        /// </summary>
        public string Preferences { get; set; }

        /// <summary>
        /// Whether the Html5 client should be launched in its own browser session 
        /// separate to the user interface. True is the default value.
        /// </summary>
        public bool SingleTabLaunch { get; set; }

        /// <summary>
        /// A list of supported chromeapp origins format semi-colomn separated where https://chromeappid.com mean, http://chromeappid.com and chromeappid.com means http,https
        /// </summary>
        public string ChromeAppOrigins { get; set; }

        /// <summary>
        /// The default set of chrome app launch preferences for when the user has not set any 
        /// preferences. 
        /// https://support.google.com/a/answer/6306504?hl=en
        /// </summary>
        public string ChromeAppPreferences { get; set; }

        /// <summary>
        /// The product version
        /// </summary>
        public Version Version { get; internal set; }

        /// <summary>
        /// The product code
        /// </summary>
        public Guid ProductCode { get; internal set; }

        /// <summary>
        /// Is the plugin installed
        /// </summary>
        public bool IsInstalled { get; internal set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Html5()
        {
            this.Version = new Version(0, 0, 0, 0);
        }

        /// <summary>
        /// Copies every field. Version is shared rather than copied, which is fine because
        /// System.Version is immutable; the Guid and enum are value types.
        /// </summary>
        public Html5 Clone()
        {
            return new Html5
                       {
                           ChromeAppOrigins = ChromeAppOrigins,
                           ChromeAppPreferences = ChromeAppPreferences,
                           Enabled = Enabled,
                           LaunchUrl = LaunchUrl,
                           Platforms = Platforms,
                           Preferences = Preferences,
                           SingleTabLaunch = SingleTabLaunch,
                           Version = Version,
                           ProductCode = ProductCode,
                           IsInstalled = IsInstalled
                       };
        }
    }
}
