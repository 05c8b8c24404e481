using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Text;
using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Tracing;
using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Utils;
using Obrotro.DeliveryServices.Diagnostics;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Model
{
    /// <summary>
    /// Used in  public ActionResult Authenticate(Model.JsonRequestHolder model)
    /// 
    /// The intent here is to define a class that accepts any arbitrary 
    /// JSON object and deserializes it into a property bag ( string keyed to 
    /// object ).
    /// 
    /// We also then wish to validate this object to ensure it is either
    /// a valid ChangePasswordRequest or a valid UsernamePasswordRequest object.
    /// 
    /// This class defines a custom Model Binder so that all requests post 
    /// a JsonRequestHolder.
    /// 
    /// The JsonRequestHolder instance provides the JSON body from the processing in this class
    /// and stores it in different fields as different types ( UsernamePasswordRequest or ChangePasswordRequest ).
    /// 
    /// The intent is for the Authentication Controller then to use this data to invoke the authentication 
    /// methods.
    /// </summary>
    public class JsonModelBinder : IModelBinder
    {
        static readonly Tracer Tracer = TraceHelper.Tracer;

        const bool DefaultSearchGCValue = false;

        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            Tracer.WriteInformation("JsonModelBinder called.");

            var request = controllerContext.HttpContext.Request;

            // Only JsonRequestHolder is handled; for any other model type an empty holder is
            // returned and an error is traced.
            var type = bindingContext.ModelType;  // We always ignore the parameter type version of this.

            var requestHolder = new JsonRequestHolder();
            // The holder is made and attached before parsing, so a holder is returned even when
            // parsing throws.
            bindingContext.ModelMetadata.Model = requestHolder;

            try
            {  
                if (type == typeof(JsonRequestHolder))
                {
                    var jsonDict = JsonUtils.DeserializeJsonDictionary(request.InputStream);
                    if (jsonDict == null) Tracer.WriteInformation("Failed to extract JSON dictionary from request.");
                    else 
                    {
                        // The key test is case-sensitive: only the exact key "newpassword" selects
                        // a change-password request.
                        if (jsonDict.Keys.Contains("newpassword"))
                        {
                            Tracer.WriteInformation("ChangePasswordRequest");
                            requestHolder.ChangePasswordRequest = CreateChangePasswordRequest(jsonDict);
                        }
                        else
                        {  
                            Tracer.WriteInformation("UsernamePasswordRequest");
                            requestHolder.UsernamePasswordRequest = CreateUsernamePasswordRequest(jsonDict);
                        }
                    }
                }
                else
                {
                    Tracer.WriteError( "Failed to parse unhandled JSON content type '{0}'"
                                      , type.FullName
                                      );
                }

                return requestHolder;
            }
            catch (Exception ex)
            {
                Tracer.WriteError("Failed to parse JSON content of type '{0}': {1}"
                                 , type.FullName
                                 , ex
                                 );
                // Parse and validation failures are not thrown on. They are stored on the holder,
                // with both request properties left null, for the controller to act on.
                requestHolder.Exception = ex;
                return requestHolder;
            }
        }

        /// <summary>
        /// Static Methods for building UsernamePasswordRequest instances from Dictionary key "username" and "password"
        /// </summary>
        /// <param name="dict"></param>
        /// <returns></returns>
        public static UsernamePasswordRequest CreateUsernamePasswordRequest(IDictionary<string, object> dict)
        {
            string username = dict.GetRequiredStringValue("username");
            // The password must be Base64 of UTF-8 bytes. Invalid Base64 throws a FormatException
            // here, which BindModel catches.
            string password = DecodeBase64UTF8(dict.GetRequiredStringValue("password"));
            // searchGC is optional. A missing or non-boolean value becomes false.
            bool searchGC = dict.GetBooleanValueWithDefault("searchGC", defaultValue: DefaultSearchGCValue);

            return new UsernamePasswordRequest(username,
                                               password,
                                               searchGC);
        }

        public static ChangePasswordRequest CreateChangePasswordRequest(IDictionary<string, object> dict)
        {
            string username = dict.GetRequiredStringValue("username");
            string oldPassword = DecodeBase64UTF8(dict.GetRequiredStringValue("password"));
            string newPassword = DecodeBase64UTF8(dict.GetRequiredStringValue("newpassword"));
            bool searchGC = dict.GetBooleanValueWithDefault("searchGC", defaultValue: DefaultSearchGCValue);

            return new ChangePasswordRequest(username,
                                             oldPassword,
                                             newPassword,
                                             searchGC);
        }

        private static string DecodeBase64UTF8(string base64EncodedString)
        {
            var data = System.Convert.FromBase64String(base64EncodedString);
            return System.Text.Encoding.UTF8.GetString(data);
        }
    }
}
