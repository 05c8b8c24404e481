using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the settings for the protocol handler in the Receiver.
    /// <example>
    ///     <plugins>
    ///         <protocolhandler>
    ///             <enabled>Off</enabled>
    ///         </protocolhandler/>
    ///     </plugins>
    /// </example>
    /// </summary>
    public class ProtocolHandler : FormattedConfigObject
    {
        /// <summary>
        /// Platforms is copied as stored text; this class neither parses nor checks it.
        /// </summary>
        public bool Enabled { get; set; }
        public string Platforms { get; set; }
        public bool SkipDoubleHopCheckWhenDisabled { get; set; }

        /// <summary>
        /// Every member is a value type or a string, so copying each field gives an independent
        /// copy.
        /// </summary>
        public ProtocolHandler Clone()
        {
            return new ProtocolHandler
                       {
                           Enabled = this.Enabled,
                           Platforms = this.Platforms,
                           SkipDoubleHopCheckWhenDisabled = this.SkipDoubleHopCheckWhenDisabled
                       };
        }

    }
}
