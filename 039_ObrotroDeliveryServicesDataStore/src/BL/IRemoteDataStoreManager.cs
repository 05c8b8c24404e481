namespace Obrotro.DeliveryServices.DataStore.BL
{
    using Obrotro.DeliveryServices.DataStore.Contract;

    /// <summary>
    /// Responsible for obtaining the information about the data store servers in the cluster.
    /// </summary>
    public interface IRemoteDataStoreManager
    {
        /// <summary>
        /// Tries the get client for remote service corresponding to the service key.
        /// </summary>
        /// <param name="serviceKey">The service key.</param>
        /// <param name="remoteDataStore">The remote data store.</param>
        /// <returns>True if the client could be found else false</returns>
        bool TryGetClient(byte[] serviceKey, out IRemoteDataStore remoteDataStore);

        /// <summary>
        /// Checks the file if it is updated and refreshes in memory datastructure of the service information
        /// </summary>
        /// <param name="force">if set to <c>true</c> forces bypassing the timestamp check when reading the config file.</param>
        void Update(bool force = false);

        /// <summary>
        /// Generates the service key.
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        /// <returns>A byte[] obtained by hashing the upper cased machine name</returns>
        byte[] GetServiceKey(string machineName);
    }
}
