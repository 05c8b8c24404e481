using Obrotro.DeliveryServices.Framework;

namespace Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.FeatureInstance
{
    /// <summary>
    /// A collection of constants used by the DFA feature instance.
    /// </summary>
    public static class DFAConstants
    {
        /// <summary>
        /// Noun used for protected DFA data.
        /// </summary>
        public const string ProtectedDataNoun = "DSDFAData";
    }
}
