using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the settings for the Receiver in the launch chain.
    /// <example>
    ///     <uinterface>
    ///         <receiverconfiguration>
    ///             <enabled>Off</enabled>
    ///         </receiverconfiguration>
    ///     </uinterface>
    /// </example>
    /// </summary>
    public class ReceiverConfiguration : FormattedConfigObject
    {
        /// <summary>
        /// DownloadUrl has an internal setter, so only this assembly can set it; Clone can copy it
        /// because it runs inside the class.
        /// </summary>
        public bool Enabled { get; set; }
        public string DownloadUrl { get; internal set; }

        /// <summary>
        /// Copies both values into a new instance.
        /// </summary>
        public ReceiverConfiguration Clone()
        {
            return new ReceiverConfiguration
                       {
                           DownloadUrl = DownloadUrl,
                           Enabled = Enabled
                       };
        }

    }
}
