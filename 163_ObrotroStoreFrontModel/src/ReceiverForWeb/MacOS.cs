using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the path to the Mac plugin used in this scenario.  
    /// <example>
    ///  <pluginassistant>
    ///     <mac>
    ///         <path>..\..\FILT_PluginAssistant_Setup.dmg</path>
    ///     </mac>
    ///  </pluginassistant>
    ///</example>
    /// </summary>
    public class MacOS : FormattedConfigObject
    {
        /// <summary>
        /// Maps the download request to the real Receiver.dmg package
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Defines the minimum supported version to be used by the Mac machine 
        /// in order to launch the resource.
        /// </summary>
        public string MinimumSupportedVersion { get; set; }

        /// <summary>
        /// Both values are strings, so a field-by-field copy is independent.
        /// </summary>
        public MacOS Clone()
        {
            return new MacOS
                       {
                           MinimumSupportedVersion = MinimumSupportedVersion,
                           Path = Path
                       };
        }

    }
}
