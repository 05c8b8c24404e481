using Obrotro.StoreFront.SubscriptionsStore.Properties;

namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport
{
    /// <summary>
    /// Exception that is thrown when a Store is not found.
    /// </summary>
    public class StoreNotFoundException : System.Exception
    {
        /// <summary>
        /// Constructs a StoreNotFound exception with the given Store name.
        /// </summary>
        /// <param name="storeFriendlyName">Store friendly name</param>
        public StoreNotFoundException(string storeFriendlyName)
            : base(string.Format(Resources.StoreNotFound, storeFriendlyName))
        {
        }
    }
}
