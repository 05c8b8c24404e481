/*
 * Base payload for service events: a service name plus an optional untyped payload, both fixed at
 * construction. It does not derive from EventArgs.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class ServiceEventArgs
    {
        /// <summary>
        /// Payload stays null when this constructor is used.
        /// </summary>
        public ServiceEventArgs(string serviceName)
        {
            ServiceName = serviceName;
        }

        /// <summary>
        /// Chains to the name-only constructor, then sets Payload.
        /// </summary>
        public ServiceEventArgs(string serviceName, object payload)
            : this(serviceName)
        {
            Payload = payload;
        }

        #region Properties
        
        #region Public Properties

        public object Payload
        {
            get;
            private set;
        }

        public string ServiceName
        {
            get;
            private set;
        }

        #endregion Public Properties

        #endregion Properties
    }
}
