/*
 * Service event payload that adds the id of the requested action. The two-argument constructor
 * leaves Payload null.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class RequestActionEventArgs : ServiceEventArgs
    {        
        #region Constructors

        public RequestActionEventArgs(string serviceName, string actionId)
            : this(serviceName, actionId, null)
        {
        }

        /// <summary>
        /// The service name and payload go to ServiceEventArgs, and only ActionId is kept here.
        /// </summary>
        public RequestActionEventArgs(string serviceName, string actionId, object payload)
            : base(serviceName, payload)
        {
            ActionId = actionId;
        }

        #endregion Constructors

        #region Properties

        #region Public Properties

        public string ActionId
        {
            get;
            private set;
        }

        #endregion Public Properties

        #endregion Properties
    }
}
