/*
 * Binds a string parameter to the entire request body, decoded with the request's content
 * encoding. Other parameter types get null. The posted value is traced at verbose level.
 */
using System.IO;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc.ModelBinders
{
    public class StringPostedDataModelBinder : IModelBinder
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            string parameter = null;
            if (typeof(string).IsAssignableFrom(bindingContext.ModelType))
            {
                HttpRequestBase httpRequest = controllerContext.HttpContext.Request;
                parameter = Deserialize(httpRequest);
            }
            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("Posted HTTP parameter {0} value {1}",
                    bindingContext.ModelName, parameter);
            }
            return parameter;
        }

        private static string Deserialize(HttpRequestBase request)
        {
            string parameter;
            // Disposing the StreamReader also disposes the request input stream, so nothing later
            // in the request can read the body through it.
            using (var streamReader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                parameter = streamReader.ReadToEnd();
            }
            return parameter;
        }
    }
}
