/*
 * Binds every value of a query-string key named after the action parameter into a HashSet of
 * TEnum. Names are parsed without regard to case and duplicates collapse to one entry. Any value
 * that fails to parse stops binding with a 400 result carried by ControllerActionException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;

namespace Obrotro.DeliveryServices.Mvc.ModelBinders
{
    public class QueryStringEnumListModelBinder<TEnum> : IModelBinder
    {
        private readonly Tracer tracer = TraceHelper.Tracer;

        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            HttpRequestBase request = controllerContext.HttpContext.Request;
            string parameterName = bindingContext.ModelName;
            // A missing key binds null rather than an empty set.
            string[] parameters = request.QueryString.GetValues(parameterName);

            if (parameters == null)
            {
                this.tracer.WriteVerbose("HTTP query string enum {0} not found", parameterName);
                return null;
            }

            var enumType = typeof(TEnum);
            var parameter = new HashSet<TEnum>();
            foreach (string parameterValue in parameters)
            {
                try
                {
                    // Enum.Parse accepts numeric strings as well as names. Example:
                    // ?status=open&status=OPEN yields a single entry, and the second one is traced
                    // as a duplicate.
                    var parameterValueEnum = (TEnum)Enum.Parse(enumType, parameterValue, true);
                    if (parameter.Add(parameterValueEnum) == false)
                    {
                        this.tracer.WriteVerbose("ignoring duplicated value '{0}'", parameterValueEnum);
                    }
                }
                catch (ArgumentException)
                {
                    this.tracer.WriteVerbose("Invalid value for enum type {0} : '{1}'", enumType.FullName, parameterValue);
                    // The parse failure surfaces as an HTTP 400 rather than as a binding error.
                    throw new ControllerActionException(new HttpStatusActionResult(HttpStatusCode.BadRequest));
                }
            }
            // The joined list is built only when verbose tracing is on. Set order is not defined,
            // so the logged order can differ from the query string.
            if (this.tracer.TraceVerbose)
            {
                string[] enumValues = parameter.Select(enumValue => enumValue.ToString()).ToArray();
                string enumValuesString = string.Join(", ", enumValues);
                this.tracer.WriteVerbose("HTTP query string enum {0} of type '{1}' values {2}", parameterName, enumType.FullName, enumValuesString);
            }
            return parameter;
        }
    }
}
