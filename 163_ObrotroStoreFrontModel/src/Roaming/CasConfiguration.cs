/*
 * Carries six string settings for data-contract serialization, which reads and writes them under
 * the names given in the DataMember attributes; the type is also marked Serializable. Clone copies
 * every string, IsEmpty reports whether all six are null or empty, and ToString joins them as
 * labelled pairs.
 */
using StoreFrontConfigurationClone = Obrotro.StoreFrontConfiguration.Interfaces.IConfigObject;
using System;
using System.Runtime.Serialization;

namespace Obrotro.StoreFront.Model.Roaming
{
    [Serializable]
    [DataContract]
    public class CasConfiguration : StoreFrontConfigurationClone
    {
        /// <summary>
        /// The DataMember names, not the property names, are the keys in serialized data. Renaming
        /// a property keeps the format, but changing a Name value changes it.
        /// </summary>
        [DataMember(Name = "customerId")]
        public string CustomerId { get; set; }
        [DataMember(Name = "enablementService")]
        public string EnablementService { get; set; }
        [DataMember(Name = "cwsServiceKey")]
        public string CwsServiceKey { get; set; }
        [DataMember(Name = "enablementServiceStatus")]
        public string EnablementServiceStatus { get; set; }
        [DataMember(Name = "instanceId")]
        public string InstanceId { get; set; }
        [DataMember(Name = "name")]
        public string Name { get; set; }

        public CasConfiguration Clone()
        {
            return new CasConfiguration
            {
                CustomerId = CustomerId,
                EnablementService = EnablementService,
                CwsServiceKey = CwsServiceKey,
                EnablementServiceStatus = EnablementServiceStatus,
                InstanceId = InstanceId,
                Name = Name
            };
        }

        /// <summary>
        /// Returns true for a newly created instance. A single non-empty field, such as Name alone,
        /// makes it false.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(CustomerId) &&
                string.IsNullOrEmpty(CwsServiceKey) &&
                string.IsNullOrEmpty(EnablementService) &&
                string.IsNullOrEmpty(EnablementServiceStatus) &&
                string.IsNullOrEmpty(InstanceId) &&
                string.IsNullOrEmpty(Name);
        }

        public override string ToString()
        {
            // A null field prints as nothing after its label, because string concatenation treats
            // null as empty.
            return "CustomerId:" + CustomerId +
                   ", EnablementService:" + EnablementService +
                   ", CwsServiceKey:" + CwsServiceKey +
                   ", EnablementServiceStatus:" + EnablementServiceStatus +
                   ", InstanceId:" + InstanceId +
                   ", Name:" + Name;
        }
    }
}
