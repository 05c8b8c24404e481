/*
 * Binds a string action parameter to the client address of the current request, obtained through
 * GetClientAddress. A parameter of any type other than string receives null.
 */
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Mvc.ModelBinders
{
    public class ClientAddressModelBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            if (!typeof(string).IsAssignableFrom(bindingContext.ModelType))
            {
                return null;
            }
            HttpRequestBase request = controllerContext.HttpContext.Request;
            return request.GetClientAddress();
        }
    }
}
