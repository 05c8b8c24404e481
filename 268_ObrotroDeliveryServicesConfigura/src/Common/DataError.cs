using System;

namespace Obrotro.DeliveryServices.ConfigurationApi.Data.Common
{
    /// <summary>
    /// The constructor leaves id and message empty rather than null, so an error carrying empty
    /// strings can mean no error was recorded.
    /// </summary>
    [Serializable]
    public class DataError
    {
        public DataError() 
        {
            id = string.Empty;
            message = string.Empty;
        }

        /// <summary>
        /// The key that identifies the error.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// The error message that belongs with the given key.
        /// </summary>
        public string message { get; set; }
    }
}
