using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.DataStore.Contract
{
    /// <summary>
    /// Status codes for the Data Store actions
    /// </summary>
    [DataContract]
    public enum Status
    {
        /// <summary>
        /// The EnumMember values are the names on the wire, so renaming a member in code keeps
        /// clients working only while these strings stay the same; reordering members changes the
        /// numbers after Success.
        /// </summary>
        [EnumMember(Value = "Success")]
        Success = 1,
        /// <summary>
        /// Numbers follow on from Success = 1, so this is 2; a zero or defaulted Status matches no
        /// member.
        /// </summary>
        [EnumMember(Value = "NotFound")]
        NotFound,
        [EnumMember(Value = "NoData")]
        NoData,
        [EnumMember(Value="NotPermitted")]
        NotPermitted,
        [EnumMember(Value="Failed")]
        Failed,
    }

    /// <summary>
    /// Result from Data Store Actions
    /// </summary>
    [DataContract]
    public class DataStoreResult
    {
        /// <summary>
        /// Key associated with the Data Store action
        /// </summary>
        [DataMember]
        public string Key
        {
            get;
            set;
        }

        /// <summary>
        /// Data associated with the Data Store action
        /// </summary>
        [DataMember]
        public string Data
        {
            get;
            set;
        }

        /// <summary>
        /// Status of the Data Store action
        /// </summary>
        [DataMember]
        public Status Status
        {
            get;
            set;
        }

        /// <summary>
        /// Helper for creating a DataStoreResult with Data
        /// </summary>
        /// <param name="data">Data to set to</param>
        /// <returns>DataStoreResult</returns>
        public static DataStoreResult CreateDataResult(string data)
        {
            // Success results carry either Data or Key, never both; the other stays null.
            return new DataStoreResult { Status = Status.Success, Data = data };
        }

        /// <summary>
        /// Helper for creating a DataStoreResult with Key
        /// </summary>
        /// <param name="key">Key to set to</param>
        /// <returns>DataStoreResult</returns>
        public static DataStoreResult CreateKeyResult(string key)
        {
            return new DataStoreResult { Status = Status.Success, Key = key };
        }

        /// <summary>
        /// Helper for creating a DataStoreResult with status
        /// </summary>
        /// <param name="status">Status to set to</param>
        /// <returns>DataStoreResult</returns>
        public static DataStoreResult CreateStatusResult(Status status)
        {
            // Key and Data stay null here, so callers must check Status before reading them.
            return new DataStoreResult { Status = status };
        }

        /// <summary>
        /// Returns a formatted string.
        /// </summary>
        /// <returns>String representation of the object</returns>
        public override string ToString()
        {
            // Null Key or Data prints as "(Null)" so the log line keeps its shape.
            return string.Format("DataStoreResult: Status:{0} Key:{1} Data:{2}", Status,
                Key ?? "(Null)",
                Data ?? "(Null)"
                );
        }
    }
}
