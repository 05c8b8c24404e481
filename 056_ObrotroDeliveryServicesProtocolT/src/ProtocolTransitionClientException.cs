namespace Obrotro.DeliveryServices.ProtocolTransition.Client
{   
    using System;

    /// <summary>
    ///     Exceptions thrown by the ProtocolTransitionClient application
    /// </summary>
    public class ProtocolTransitionClientException : Exception
    {
        /// <summary>
        ///     Message constructor
        /// </summary>
        public ProtocolTransitionClientException(string message):
                    base(message)
        {        
        }
        
        /// <summary>
        ///     Nested exception constructor
        /// </summary>
        public ProtocolTransitionClientException(string message, Exception innerException) :
                   base(message, innerException)
        {        
        }

        /// <summary>
        ///     Nested exception with transition data constructor
        /// </summary>
        public ProtocolTransitionClientException(string message, Exception innerException, string transitionData) :
                        base(message, innerException)
        {
            // Only this constructor records transition data. The other two leave the "FailureData"
            // key absent from Data, so readers must check for the key first.
            FailureData = transitionData;
        }

        /// <summary>
        ///     Stores the failure data in the Data dictionary to aid in troubleshooting.
        /// </summary>
        private string FailureData
        {
            // Write-only by design: the value is read back through Data["FailureData"], which
            // stays with the exception when it is caught or rethrown.
            set
            {
                // The indexer overwrites any existing entry under this key instead of throwing on
                // a duplicate.
                Data["FailureData"] = value;
            }
        }
    }
}
