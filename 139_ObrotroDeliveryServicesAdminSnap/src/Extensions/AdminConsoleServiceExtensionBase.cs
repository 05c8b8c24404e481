/*
 * Root of the extension hierarchy, holding only the service name fixed at construction. Null is
 * not rejected.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions
{
    public abstract class AdminConsoleServiceExtensionBase
    {
        protected AdminConsoleServiceExtensionBase(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName
        {
            get;
            private set;
        }
    }
}
