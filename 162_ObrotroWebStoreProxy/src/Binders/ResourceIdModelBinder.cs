using System;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;

namespace Obrotro.Web.StoreProxy.Binders
{
    // Strip .ica suffix if present and then id is sanitized
    public class ResourceIdModelBinder : IModelBinder
    {
        /// <summary>
        /// Binds the "id" value regardless of the parameter name, so any string action parameter
        /// using this binder receives the route or query id.
        /// </summary>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            if (!typeof(string).IsAssignableFrom(bindingContext.ModelType))
            {
                return null;
            }
            ValueProviderResult valueProviderResult = bindingContext.ValueProvider.GetValue("id");
            // Missing or empty id yields null rather than an exception.
            if (valueProviderResult == null || string.IsNullOrEmpty(valueProviderResult.AttemptedValue))
            {
                return null;
            }
            // strip .ica suffix added by AppController
            // requesting resource launch requests end in .ica
            string attemptedValue = Regex.Replace(valueProviderResult.AttemptedValue, @"\.ica$", "");
            // The suffix is stripped first so the raw id is derived from the bare identifier.
            return IdSanitiser.GetRawId(attemptedValue);
        }

    }
}
