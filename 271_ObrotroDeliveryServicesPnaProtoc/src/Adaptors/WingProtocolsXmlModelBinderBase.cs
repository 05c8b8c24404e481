/*
 * Reads the whole HTTP request body into bytes and turns it into a protocol message for MVC model
 * binding. BindModel hands the request and the expected model type to Deserialize. Deserialize
 * creates a fresh T marshaller and then calls the subclass's Marshall on the bytes. The result is
 * returned only when it is an instance of the requested type. A null parse, a wrong type or any
 * exception is traced and logged, and the binder returns null.
 */
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;
using System;
using System.IO;
using System.Web.Mvc;
using System.Web;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors
{
    /// <summary>
    /// A model binder that deserializes protocol XML from the request body
    /// </summary>
    public abstract class WingProtocolsXmlModelBinderBase<T> : IModelBinder where T : XmlMarshall, new()
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            HttpRequestBase request = controllerContext.HttpContext.Request;
            return Deserialize(request, bindingContext.ModelType);
        }

        protected abstract XmlMessage Marshall(byte[] convertedBody);

        /// <summary>
        /// Set anew on each Deserialize call just before Marshall runs. Subclasses read it inside
        /// Marshall, so it is only valid from that point on.
        /// </summary>
        protected XmlMarshall Marshaller { get; private set; }

        private object Deserialize(HttpRequestBase request, Type modelType)
        {   // Read request body
            try
            {
                byte[] data;
                using (var buffer = new MemoryStream())
                {
                    request.InputStream.CopyTo(buffer);
                    data = buffer.ToArray();
                }

                // Parser util to parse what we've read.
                Marshaller = new T();
                XmlMessage xmlMsg = Marshall(data);

                if (xmlMsg == null)
                {
                    TraceHelper.Tracer.WriteError("WingProtocolsXmlModelBinderBase: Xml did not define a suitable Protocol message:\n{0}", data.ToString());
                    PnaResourcesLogger.XmlMarshallingFailure(Marshaller.GetType(), data.ToString());
                }
                else if (modelType.IsInstanceOfType(xmlMsg))
                {
                    return xmlMsg;
                }
                else
                {
                    TraceHelper.Tracer.WriteError("WingProtocolsProtocolXmlModelBinder: Xml defined suitable Protocol message, but was not the correct type, Expected {0} got {1}", modelType.FullName, xmlMsg.GetType().FullName);
                    PnaResourcesLogger.XmlMarshallingTypeError(modelType, xmlMsg.GetType());
                }
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteError("WingProtocolsProtocolXmlModelBinder: Error deserializing request input stream to xml: {0}", ex);
                PnaResourcesLogger.XmlMarshallingError(ex);
            }

            return null;
        }
    }
}
