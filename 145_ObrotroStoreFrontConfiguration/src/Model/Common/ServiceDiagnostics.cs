namespace Obrotro.StoreFrontConfiguration.Model.Common
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Class that holds the trace listeners for the store service.
    /// </summary>
    public class ServiceDiagnostics : IConfigObject 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDiagnostics"/> class.
        /// </summary>
        public ServiceDiagnostics()
        {
            // Starts non-null so ConfigBasedFeature can clear and fill it directly. The setter can
            // still replace it.
            this.SharedListeners = new SharedListeners();
        }

        /// <summary>
        /// Gets or sets the shared tracelisteners for the store service.
        /// </summary>
        /// <value>
        /// The shared listeners.
        /// </value>
        public SharedListeners SharedListeners { get; set; }

        /// <summary>
        /// Deep copy the ServiceDiagnostics.
        /// </summary>
        /// <returns>Deep copied ServiceDiagnostics instance</returns>
        public ServiceDiagnostics Clone()
        {
            // Each listener is cloned, so editing the copy leaves this instance unchanged.
            return new ServiceDiagnostics { SharedListeners = this.SharedListeners.Clone() };
        }
    }
}
