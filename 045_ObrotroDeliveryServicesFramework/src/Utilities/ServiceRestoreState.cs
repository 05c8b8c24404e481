/*
 * Holds a service name plus two flags telling whether that service should be restarted and
 * re-enabled, with ToString formatting all three.
 */
namespace Obrotro.DeliveryServices.Framework.Utilities
{
    public class ServiceRestoreState
    {
        #region Public properties

        public string ServiceName { get; set; }

        public bool Restart { get; set; }

        public bool Reenable { get; set; }
        #endregion

        #region Public methods

        public override string ToString()
        {
            return string.Format("Service:{0} restart:{1} re-enable:{2}", ServiceName, Restart, Reenable);
        }

        #endregion
    }


}
