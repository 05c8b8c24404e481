namespace Obrotro.DeliveryServices.DataStore.BL
{
    /// <summary>
    /// A DataStore record key: the service key of the server that holds the record and the key's prefix.
    /// </summary>
    public class DataStoreKey
    {
        public byte[] ServiceKey { get; set; }

        public string Prefix { get; set; }
    }
}
