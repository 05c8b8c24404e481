/*
 * Gives each HTTP context a GUID identifier stored in its Items under one fixed key, and reads it
 * back.
 */
using System;
using System.Web;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class HttpContextBaseExtensions
    {
        static readonly string XObrotroContextIdHeaderName = "X-Obrotro-Context-Id";

        public static void InitContextID(this HttpContextBase context)
        {
            // Runs only when the key is absent, so repeated calls keep the first ID for that
            // context.
            if (context != null && context.Items != null && !context.Items.Contains(XObrotroContextIdHeaderName))
            {
                string contextID = Guid.NewGuid().ToString();
                context.Items.Add(XObrotroContextIdHeaderName, contextID);
            }
        }

        public static string GetContextID(this HttpContextBase context)
        {
            if (context != null && context.Items != null)
            {
                string contextID = context.Items[XObrotroContextIdHeaderName] as string;

                if (!string.IsNullOrEmpty(contextID))
                {
                    return contextID;
                }
            }

            // This marker comes back when the context, its Items or the stored ID is missing or
            // empty.
            return "##UNDEFINED##";
        }
    }
}
