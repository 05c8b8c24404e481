/*
 * Read-only view of a site: its numeric Id, name, bindings and applications.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Web.IISInterfaces
{
    public interface IWebSite
    {
        IList<IWebSiteBinding> Bindings { get; }
        string Name { get; }
        long Id { get; }
        IList<IWebApplication> Applications { get; }
    }
}
