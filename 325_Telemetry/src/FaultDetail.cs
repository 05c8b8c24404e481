/*
 * Data contract carrying an error message and its identifier across a service boundary.
 */
using System;
using System.Runtime.Serialization;

namespace Telemetry
{
    [Serializable]
    [DataContract]
    public class FaultDetail
    {
        [DataMember]
        public string Message;

        [DataMember]
        public string ErrorId;

    }
}
