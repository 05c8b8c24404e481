namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents an access point to an instance of a WING
    /// </summary>
    public interface IStaticWrapperManager
    {
        /// <summary>
        /// Gets instance of a WING given its name
        /// </summary>
        /// <param name="name">
        /// The name of the WING instance
        /// </param>
        /// <returns>
        /// The instance or null if its not found
        /// </returns>
        IStaticWrapper GetStaticWrapper(string name);
    }
}
