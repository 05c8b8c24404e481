/*
 * Contract that maps a request to a redirect result, or null.
 */
using System.Web;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.AccountRedirection
{
    public interface IAccountRedirectionHandler
    {
        ActionResult ProcessRequest(HttpContextBase httpContext);
    }
}
