using System;

using System.Collections.Generic;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    [Serializable]
    public class PnaResourcesException : Exception
    {
        /// <summary>
        /// Constructs a new instance of the PnaResourcesException class.
        /// </summary>
        public PnaResourcesException(string msg)
            : base(msg)
        {
            Initialize();
        }

        /// <summary>
        /// Constructs a new instance of the PnaResourcesException class with an inner Exception.
        /// </summary>
        public PnaResourcesException(string msg, Exception inner)
            : base(msg, inner)
        {
            Initialize();
        }

        /// <summary>
        /// Uses the message text itself as the identifier, so changing a message changes its id.
        /// </summary>
        public string ErrorId
        {
            get
            {
                return Message;
            }            
        }

        private void Initialize()
        {
            // Logging happens on construction, so every new instance is traced even if never
            // thrown.
            TraceHelper.Tracer.WriteError("PnaResourcesException: {0}", Message);
            // Set in both constructors so callers can add headers without a null check.
            AdditionalHeaders = new Dictionary<string, string>();
        }

        /// <summary>
        /// Additional headers to add to the response.
        /// </summary>
        public IDictionary<string, string> AdditionalHeaders { get; private set; }
    }
}
