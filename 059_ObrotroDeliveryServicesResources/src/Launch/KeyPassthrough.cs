namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    /// <summary>
    /// Key passthrough mode in seamless sessions.
    /// </summary>
    public enum KeyPassthrough
    {
        /// <summary>
        /// Local is the first member and so the default value.
        /// </summary>
        Local,
        Remote,
        FullScreenOnly
    }
}
