using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Diagnostics;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Utils;

namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Responses
{
    /// <summary>
    /// Base class for the JSON action results.
    /// </summary>
    public class BaseJsonActionResult : JsonResult
    {   
       /// <summary>
        /// Set the response data and the headers common to all JSON responses.
        /// </summary>
        /// <returns></returns>
        protected void SetDataAndCommonHeaders(Dictionary<string,object> dictionary) 
        {
            Data = dictionary;

            // JSON calls require the key exchange header.
            AdditionalHeaders = new System.Net.WebHeaderCollection();
            // Every reply from these results carries this header. Creating a fresh collection
            // replaces any headers set earlier.
            AdditionalHeaders.Add("X-Obrotro-KeyExchange", "ObrotroNone"); 
            
        }
    }
}
