/*
 * Binds a bool that is true when the action parameter's name appears as a bare query-string flag.
 * Example: ?details&page=2 binds true for a parameter named Details, because matching ignores
 * case, and false for one named page, because that item has a key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc.ModelBinders
{
    public class QueryStringFlagModelBinder : IModelBinder
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            HttpRequestBase request = controllerContext.HttpContext.Request;
            string parameterName = bindingContext.ModelName;
            IEnumerable<string> flags = GetFlagParameters(request);
            var parameter = (flags != null && flags.Contains(parameterName, StringComparer.OrdinalIgnoreCase));
            tracer.WriteVerbose("HTTP query string flag parameter {0} value {1}", parameterName, parameter);
            return parameter;
        }

        /// <summary>
        /// ASP.NET stores a query item written without = under a null key, so the values under that
        /// key are the flags. Null is returned when there are none, which binds false.
        /// </summary>
        private static IEnumerable<string> GetFlagParameters(HttpRequestBase request)
        {
            string[] result = null;
            NameValueCollection parameters = request.QueryString;
            for (var index = 0; index < parameters.Count; index++)
            {
                if (parameters.GetKey(index) == null)
                {
                    result = parameters.GetValues(index);
                }
            }
            return result;
        }
    }
}
