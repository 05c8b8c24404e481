using System;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration
{
    /// <summary>
    /// The Obrotro Cloud two factor settings
    /// </summary>
    public class TwoFactorSettings
    {
        /// <summary>
        /// Is two factor enabled
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Reissue wait time
        /// </summary>
        public TimeSpan ReissueWaitTime { get; set; }

        /// <summary>
        /// Whether Obrotro Cloud is in test mode, and therefore does not send out email or text messages.
        /// </summary>
        public bool TestMode { get; set;  }
    }
}
