// Part of the service host's API assembly (absent from the repository), written from its callers.
namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi
{
    using System.Collections.Generic;

    /// <summary>
    /// Orders service controls by the configured order of their settings, lowest first.
    /// </summary>
    public class WcfServiceControlComparer : IComparer<IWcfServiceControl>
    {
        public int Compare(IWcfServiceControl x, IWcfServiceControl y)
        {
            return x.Settings.Order.CompareTo(y.Settings.Order);
        }
    }
}
