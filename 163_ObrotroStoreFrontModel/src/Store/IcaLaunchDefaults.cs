using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A class to represent the Ica and client launch defaults
    /// </summary>
    public class IcaLaunchDefaults : IConfigObject
    {
        /// <summary>
        /// The client type this instance is representing
        /// </summary>
        public string ClientType
        {
            get; 
            set;
        }

        /// <summary>
        /// The Ica template filename
        /// </summary>
        public string TemplateName
        {
            get; 
            set;
        }

        /// <summary>
        /// Create a deep copy of this instance
        /// </summary>
        /// <returns>A deep copy of this instance</returns>
        public IcaLaunchDefaults Clone()
        {
            // Both values are strings, so this copy is fully independent.
            return new IcaLaunchDefaults { ClientType = ClientType, TemplateName = TemplateName };
        }

        /// <summary>
        /// ToString for this instance
        /// </summary>
        /// <returns>All values for this instance as a string</returns>
        public override string ToString()
        {
            // The template name is shown under the label IcaTemplate.
            return string.Format("ClientType:{0},IcaTemplate:{1}", ClientType, TemplateName);
        }
    }
}
