using System;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication.Adaptors
{
    using System.Xml;
    using AdminProtocol;
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Provides a model binder for admin protocol xml messages.
    /// </summary>
    public class AdminProtocolXmlModelBinder : IModelBinder
    {
        #region public functions

        /// <summary>
        /// Binds the model to a value by using the specified controller context and bindingcontext.
        /// </summary>
        /// <param name="controllerContext">The context within which the controller operates. The context information includes the controller, HTTP content, request context, and route data.</param>
        /// <param name="bindingContext">The context within which the model is bound. The context includes information such as the model object, model name, model type, property filter, and value provider.</param>
        /// <returns>The bound value.</returns>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var request = controllerContext.HttpContext.Request;
            // ModelType is the action parameter type, so the parsed message must match that
            // parameter.
            return AdminProtocolXmlModelBinder.Deserialize(request, bindingContext.ModelType);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Deserializes the input request to an object based on the provided model type.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="modelType">XML message model type.</param>
        /// <returns>Deserialized XML message object, or null if it could not be parsed.</returns>
        private static object Deserialize(HttpRequestBase request, Type modelType)
        {
            try
            {
                // The whole body is copied into memory because the parser takes a byte array. No
                // size limit is applied here.
                byte[] xmlBytes;
                using (var buffer = new MemoryStream())
                {
                    request.InputStream.CopyTo(buffer);
                    xmlBytes = buffer.ToArray();
                }
                AdminProtocolMarshaller adminProtocol = new AdminProtocolMarshaller();

                // Null means the bytes did not form a recognised admin protocol message.
                var xmlMessage = adminProtocol.ParseXmlBytes(xmlBytes, null);
                if (xmlMessage == null)
                {
                    TraceHelper.Tracer.WriteError("AdminProtocolXmlModelBinder: Xml did not define Admin Protocol message");
                    TraceHelper.Tracer.WriteInformation("AdminProtocolXmlModelBinder: Xml contained: {0}", xmlBytes.ToString());
                    LogHelper.AdminProtocolXmlMarshallingFailure();
                }
                else 
                {
                    // IsInstanceOfType also accepts types derived from the expected model type.
                    if (modelType.IsInstanceOfType(xmlMessage))
                    {
                        return xmlMessage;
                    }
                    else
                    {
                        TraceHelper.Tracer.WriteError("AdminProtocolXmlModelBinder: Xml defined Admin Protocol message, but was not the correct type, Expected {0} got {1}",
                            modelType.FullName, xmlMessage.GetType().FullName);
                        LogHelper.AdminProtocolXmlMarshallTypeError(modelType, xmlMessage.GetType());
                    }
                }
            }
            catch(Exception ex)
            { 
                TraceHelper.Tracer.WriteError("AdminProtocolXmlModelBinder: Error deserializing request input stream to Admin Protocol xml: {0}", ex);
                LogHelper.AdminProtocolXmlMarshallingError(ex);
            }

            // Reached for an unrecognised message, a wrong type or an exception. The controller
            // answers all three with CharlotteError.
            return null;
        }

        #endregion
    }
}
