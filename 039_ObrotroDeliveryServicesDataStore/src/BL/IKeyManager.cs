namespace Obrotro.DeliveryServices.DataStore.BL
{
    using System;

    /// <summary>
    /// Responsible for maintaining DataStore key encoding.
    /// </summary>
    public interface IKeyManager
    {
        /// <summary>
        /// Creates the key for service using the specified service key.
        /// </summary>
        /// <param name="servicekey">The service key.</param>
        /// <param name="prefix">The prefix.</param>
        /// <returns>The key that should be used when storing the record.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Throws when service key is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Throws when the service key is not in expected file.
        /// </exception>
        DataStoreKey CreateKeyForService(byte[] servicekey, string prefix);

        /// <summary>
        /// Tries the parse key to get a structured object.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="parsedKey">The parsed key.</param>
        /// <returns>Returns true if key parsing succeeds.</returns>
        bool TryParseKey(string key, out DataStoreKey parsedKey);
    }
}
