/*
 * Orders and filters service control lists for ServiceHostingController. The ordering methods sort
 * the given list in place with one shared WcfServiceControlComparer and return that same instance,
 * whereas ThatAreEnabled builds a new list.
 */
using System.Linq;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost
{
    public static class ServiceControlListExtensions
    {
        private static readonly WcfServiceControlComparer Comparer = new WcfServiceControlComparer();

        public static ServiceControlList InOrder(this ServiceControlList controls)
        {
            controls.Sort(Comparer);
            return controls;
        }

        public static ServiceControlList InReverseOrder(this ServiceControlList controls)
        {
            controls.Sort(Comparer);
            // Sorting and then reversing leaves the caller's list reversed as well.
            controls.Reverse();
            return controls;
        }

        public static ServiceControlList ThatAreEnabled(this ServiceControlList controls)
        {
            // Controls with null Settings are dropped rather than causing a throw.
            return new ServiceControlList(controls.Where(c => c.Settings != null && c.Settings.Enabled));
        }
    }
}
