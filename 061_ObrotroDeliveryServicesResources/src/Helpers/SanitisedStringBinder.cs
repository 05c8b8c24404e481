using System;
using System.Web.Mvc;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    public class SanitisedStringBinder : IModelBinder
    {
        /// <summary>
        /// Returns the sanitised id, or null when the value is missing, cannot be read or fails
        /// sanitising. A bad id therefore reaches the action as null and never throws.
        /// </summary>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            if (controllerContext == null)
            {
                throw new ArgumentNullException("controllerContext");
            }

            if (bindingContext == null)
            {
                throw new ArgumentNullException("bindingContext");
            }

            ValueProviderResult val;
            try
            {
                val = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);
                if (val == null)
                {
                    return null;
                }
            }
            catch
            {
                TraceHelper.Tracer.WriteError("Failed to find model '{0}' for binding", bindingContext.ModelName);
                return null;
            }

            // RawValue is a single string when the value comes from the route or query. The cast
            // gives null for arrays, which the fallback below handles.
            var id = IdSanitiser.GetRawId(val.RawValue as string);

            // Fallback to first of array of strings if there are some.  Can happen because forms collection may have
            // repeated nvps if multiple values are provided for a name.  We only care about the first.
            if (id == null)
            {
                var rawArray = val.RawValue as string[];
                if (rawArray != null && rawArray.Length > 0)
                {
                    id = IdSanitiser.GetRawId(rawArray[0]);
                }
            }

            if (id == null)
            {
                TraceHelper.Tracer.WriteWarning("Invalid sanitised value supplied: {0}", val.RawValue);
            }
            return id;
        }
    }
}
