using System.ServiceModel;

namespace Obrotro.DeliveryServices.DataStore.Contract
{
    /// <summary>
    /// Interface for storing and retrieving tenant information
    ///  Operation names follow REST and has no relation to Odata or Entities functionality of the proxy
    /// </summary>
    [ServiceContract(Namespace = "http://localhost/Obrotro/DeliveryServices/DataStore/")]
    public interface IForwardingDataStore
    {
        /// <summary>
        /// Creates a record for the given data and saves it in the datastore
        /// </summary>
        /// <param name="data">Value the needs to be stored</param>
        /// <param name="hint">Hint passed along with the data</param>
        /// <returns>Status with generated Key corresponding to data</returns>
        [OperationContract]
        DataStoreResult Create(string data, string hint);

        /// <summary>
        /// Returns data corresponding to the given key
        /// </summary>
        /// <param name="key">Key whose data needs to be returned</param>
        /// <returns>Status with the corresponding data</returns>
        [OperationContract]
        DataStoreResult Retrieve(string key);

        /// <summary>
        /// Stores the given data under the given key
        /// </summary>
        /// <param name="key">Key under which the data needs to be stored</param>
        /// <param name="data">Data to be stored</param>
        /// <returns>Status of the Update call</returns>
        [OperationContract]
        DataStoreResult Update(string key, string data);
    }
}
