using System;


namespace PublicAPI.WingAPI.config
{
    /// <summary>
    /// Bean to hold the configuration values for the lease times.
    /// </summary>
    public class LeasingConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LeasingConfiguration"/> class.
        /// </summary>
        public LeasingConfiguration()
        {
            // Defaults: leasing and failed states expire after 5 minutes, pending after 30
            // seconds. The setters accept any TimeSpan, zero or negative included, without checks.
            ExpiryLeasing = TimeSpan.FromMinutes(5);
            ExpiryFailed  = TimeSpan.FromMinutes(5);
            ExpiryPending = TimeSpan.FromSeconds(30);
        }

        /// <summary>
        /// Gets or sets the expiry time of the leasing.
        /// </summary>
        /// <value>
        ///   The expiry leasing time.
        /// </value>
        public TimeSpan ExpiryLeasing
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the expiry time of the failed state.
        /// </summary>
        /// <value>
        /// The expiry time for failed.
        /// </value>
        public TimeSpan ExpiryFailed
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the expiry time for pending state.
        /// </summary>
        /// <value>
        /// The expiry time for pending.
        /// </value>
        public TimeSpan ExpiryPending
        {
            get;
            set;
        }
    }
}
