/*
 * Writes an action's data to the response as JSON through DataContractJsonSerializer. The object's
 * data contract attributes decide the output.
 */
using System.ComponentModel;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.Mvc;

namespace Obrotro.Web.StoreProxy.Helpers
{
    /// <summary>
    /// Converts a DataContract object to a JSON string
    /// </summary>
    [Localizable(false)]
    public class JsonContractResult : ActionResult
    {
        public object Data { get; private set; }

        public JsonContractResult(object data)
        {
            Data = data;
            ContentType = "application/json";
        }


        public string ContentType { get; internal set; }

        public override void ExecuteResult(ControllerContext context)
        {

            // The serializer is built for Data's runtime type, so Data must be non-null and of a
            // type the data contract serializer accepts.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(Data.GetType());
            HttpResponseBase response = context.HttpContext.Response;
            response.ContentType = ContentType;
            serializer.WriteObject(response.OutputStream, Data);
        }
    }
}
