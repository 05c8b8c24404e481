using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the settings for the Plugin assistant plugin in the launch chain.
    /// </summary>
    public class PluginAssistant : IConfigObject
    {
        /// <summary>
        /// Defines whether the PluginAssistant plugin will help to self-download 
        /// missing plugins from the plugin servers (if cdf feature is deployed).
        /// Only a value of off has effect; true is the default value.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Defines whether the PluginAssistant plugin will check plugins checksum 
        /// during login. Only a value of off has effect; true is the default value.
        /// </summary>
        public bool UpgradeAtLogin { get; set; }

        /// <summary>
        /// Defines whether the PluginAssistant plugin will prompt the user with a 
        /// window containing plugins status after login. Only a value of off has 
        /// effect; true is the default value.
        /// </summary>
        public bool ShowAfterLogin { get; set; }

        /// <summary>
        /// Identifies the settings for a specific type of client
        /// </summary>
        public Win32 Win32 { get; set; }

        /// <summary>
        /// Identifies the settings for a specific type of client
        /// </summary>
        public MacOS MacOS { get; set; }

        /// <summary>
        /// Identifies the settings for an HTML5 launch
        /// </summary>
        public Html5 Html5 { get; set; }

        /// <summary>
        /// Identifies the settings for the protocol handler
        /// </summary>
        public ProtocolHandler ProtocolHandler { get; set; }

        /// <summary>
        /// Creates the settings for each client type and for the protocol handler, so Clone can
        /// dereference them without a null check.
        /// </summary>
        public PluginAssistant()
        {
            this.Win32 = new Win32();
            this.MacOS = new MacOS();
            this.Html5 = new Html5();
            this.ProtocolHandler = new ProtocolHandler();
        }

        /// <summary>
        /// Copies the three flags and clones each child settings object.
        /// </summary>
        public PluginAssistant Clone()
        {
            return new PluginAssistant
                       {
                           Enabled = Enabled,
                           UpgradeAtLogin = UpgradeAtLogin,
                           ShowAfterLogin = ShowAfterLogin,
                           Html5 = this.Html5.Clone(),
                           MacOS = this.MacOS.Clone(),
                           Win32 = this.Win32.Clone(),
                           ProtocolHandler = this.ProtocolHandler.Clone()
                       };
        }
    }

}
