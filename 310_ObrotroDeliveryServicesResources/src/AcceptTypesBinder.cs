using System.Web.Mvc;

namespace Obrotro.DeliveryServices.ResourcesCommon.Parsers
{
    /// <summary>
    /// Model binder that supplies the Accept types of the current request, e.g. application/xml or application/json
    /// </summary>
    public class AcceptTypesBinder : IModelBinder
    {
        #region Methods
        /// <summary>
        /// Returns the request AcceptType
        /// </summary>
        /// <param name="controllerContext">The controller context holding the request.</param>
        /// <param name="bindingContext">The binding context.</param>
        /// <returns>The request's accept types, or an empty array if there are none.</returns>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            string[] acceptTypes = controllerContext.HttpContext.Request.AcceptTypes;
            // Request.AcceptTypes can be null when the request sends no Accept header, so an empty
            // array is returned to spare callers a null check.
            return acceptTypes ?? new string[0];
        }

        #endregion Methods
    }
}
