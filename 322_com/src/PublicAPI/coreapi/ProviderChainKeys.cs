using System.ComponentModel;

namespace PublicAPI.coreapi
{
    /// <summary>
    /// Contains keys for metadata in provider chains.
    /// </summary>
    [Localizable(false)]
    public static class ProviderChainKeys
    {
        /// <summary>
        /// This is a key that maps to a set of equivalent farm identifiers. This feature was introduced for echoless federated local app.
        /// </summary>
        public static string EquivalentFarmSetsKey = "equivalentFarmSets";

        /// <summary>
        /// This is a key that indicates whether the source chain wants the chain to do async enumeration.
        /// This is important when using one to many and the user does not have access to the first farm.
        /// </summary>
        public static string AsyncSourceEnumerationKey = "asyncSourceEnumeration";
    }
}
