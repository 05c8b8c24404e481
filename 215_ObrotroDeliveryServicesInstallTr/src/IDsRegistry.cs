namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
    /// <summary>
    /// Classes implementing the interface are able to proxy registry operations.
    /// </summary>
    public interface IDsRegistry
    {
        /// <summary>
        /// Gets the sub key names.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The sub key names.</returns>
        string[] GetSubKeyNames(string key);

        /// <summary>
        /// Deletes the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        void DeleteValue(string key, string value);
    }
}
