using System;

namespace Obrotro.DeliveryServices.ConfigurationApi.Data.Common
{
    /// <summary>
    /// Wraps any result type with status, version, timestamp and error; TResult must be a reference
    /// type, so result starts out null.
    /// </summary>
    [Serializable]
    public class DeploymentResult<TResult> where TResult : class
    {
        /// <summary>
        /// Error is always created, so readers must look at status, not at error being null, to
        /// tell success from failure.
        /// </summary>
        public DeploymentResult()
        {
            error = new DataError();
        }

        /// <summary>
        /// One of: 'ready', 'updating', 'error'.
        /// status:
        /// ready - some resource is ready to be worked on.
        /// updating - some resource is in the middle of being updated.
        /// error - an operation has failed.
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// The schema version.
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// The last updated time. In ISO8601 format. Applies to the summary case.
        /// </summary>
        public string timestamp { get; set; }

        /// <summary>
        /// The deployment result on success.
        /// </summary>
        public TResult result { get; set; }

        /// <summary>
        /// The error generated, if any.
        /// </summary>
        public DataError error { get; set; }
    }
}
