namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    /// <summary>
    /// Describes the completeness of a resource enumeration result set.
    /// </summary>
    public enum EnumerationType
    {
        /// <summary>
        /// One (or more) source providers could not be reached during enumeration; 
        /// no successful results were obtained.
        /// </summary>
        Failed,

        /// <summary>
        /// One (or more) source providers could not be reached during enumeration,
        /// though other source providers did return some resources.
        /// </summary>
        Partial,

        /// <summary>
        /// All source providers were reached and enumerated without failure.
        /// </summary>
        Full,

        /// <summary>Names of another version, read by the resources web layer (061).</summary>
        Unsupported,
    }
}
