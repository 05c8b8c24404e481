/*
 * Service payload recording how setup finished as a SetupCompletedState. The payload is optional
 * and defaults to null.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class SetupCompleteEventArgs : ServiceEventArgs
    {
        public SetupCompleteEventArgs(string serviceName, SetupCompletedState completedState)
            : this(serviceName, completedState, null)
        {
        }

        /// <summary>
        /// CompletedState is not validated, so any enum value is stored, including an undefined
        /// cast.
        /// </summary>
        public SetupCompleteEventArgs(string serviceName, SetupCompletedState completedState, object payload)
            : base(serviceName, payload)
        {
            CompletedState = completedState;
        }

        #region Public Properties

        public SetupCompletedState CompletedState
        {
            get;
            private set;
        } 

        #endregion Public Properties
    }
}
