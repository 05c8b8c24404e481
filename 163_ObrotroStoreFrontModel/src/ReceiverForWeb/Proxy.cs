using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the settings for proxy	in the launch chain.
    /// <example>
    ///     <servercommunications>
    ///         <proxy>   
    ///             <enabled>Off</enabled>
    ///         </proxy>   
    ///     </servercommunications>
    /// </example>
    /// </summary>
    public class Proxy : FormattedConfigObject
    {
        /// <summary>
        /// Marks whether the proxy is used in the launch chain, matching the enabled element in the
        /// example above.
        /// </summary>
        public bool Enabled { get; set; }

        public string ProcessName { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// Every member is a value type or a string, so a field-by-field copy is enough.
        /// </summary>
        public Proxy Clone()
        {
            return new Proxy
            {
                Enabled = this.Enabled,
                Port = this.Port,
                ProcessName = this.ProcessName
            };
        }

    }
}
