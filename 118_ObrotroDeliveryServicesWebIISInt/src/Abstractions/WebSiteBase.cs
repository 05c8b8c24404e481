/*
 * Settable, overridable implementation of IWebSite; Bindings and Applications stay null until a
 * manager assigns lists.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions
{
    public class WebSiteBase : IWebSite
    {

        public virtual IList<IWebSiteBinding> Bindings { get; set; }
        public virtual string Name { get; set; }
        public virtual long Id { get; set; }
        public virtual IList<IWebApplication> Applications { get; set; }

    }
}
