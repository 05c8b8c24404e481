/*
 * Binds an action parameter by deserializing the request body as XML into the parameter's declared
 * type with XmlSerializer. Any failure, including an exception from the serializer's constructor
 * or from parsing, is logged at information level and binds null. A result that is not an instance
 * of the type also binds null.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Mvc.ModelBinders
{
    public class XmlPostedDataModelBinder : IModelBinder
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            HttpRequestBase httpRequest = controllerContext.HttpContext.Request;
            Type modelType = bindingContext.ModelType;

            try
            {
                using (var reader = new StreamReader(httpRequest.InputStream, httpRequest.ContentEncoding))
                {
                    // A new serializer is built on every bind, for whatever type the parameter
                    // declares.
                    var serializer = new XmlSerializer(modelType);
                    object result = serializer.Deserialize(reader);
                    if (Tracer.TraceVerbose)
                    {
                        // The whole object is formatted for the trace only when verbose tracing is
                        // on.
                        Tracer.WriteVerbose("Parsed xml content of type '{0}':\r\n{1}", modelType.FullName, XmlFormatterUtilities.Format(result));
                    }
                    if (modelType.IsInstanceOfType(result))
                    {
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteInformation("Failed to parse xml content of type '{0}': {1}", modelType.FullName, ex);
            }
            return null;
        }
    }
}
