using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the server (WebReceiver) settings for the Strict Transport Security services.
    /// </summary>
    public class StrictTransportSecurity : IConfigObject
    {
        /// <summary>
        /// Whether to send strict transport security headers
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Strict transport security policy duration
        /// </summary>
        public TimeSpan PolicyDuration { get; set; }

        /// <summary>
        /// Copies the flag and the TimeSpan; both are value types.
        /// </summary>
        public StrictTransportSecurity Clone()
        {
            return new StrictTransportSecurity
            {
                Enabled = Enabled,
                PolicyDuration = PolicyDuration
            };
        }
    }

}
