using System;
using System.Web;
using System.Collections.Specialized;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Security.Authentication;

/*
 * This file is included in the Forms SDK. It serves as the primary interface to the Forms Engine. Taken together, the
 * IForms and IFormsConversation interfaces define the behavior expected of the conversation and individual forms.
 * 
 * Note that no sample implementations are provided, as these are largely a form-specific creation.
 */

namespace Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces
{
    /// <summary>
    /// Repeats IForm's GetNextForm, ProcessFormResponse and RequiredCredentialTypes, and adds
    /// Start, Cancel and the two endpoints.
    /// </summary>
    public interface IFormsConversation
    {
        // The initial call into the conversation
        // absoluteBaseUrl - the callback url for the conversation....
        // absoluteCancelUrl - the url where we should go when the user no longer wants to log in        
        FormResult Start(String absoluteBaseUrl, String absoluteCancelUrl, HttpContextBase httpContext);
        FormResult Cancel(HttpContextBase httpContext);

        RenderedForm GetNextForm();
        /// <summary>
        /// The parameter is named FormData here but formData on IForm. Named arguments must match
        /// the interface being called.
        /// </summary>
        FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection FormData);

        IEnumerable<string> RequiredCredentialTypes { get;  }
        /// <summary>
        /// Get-only. Nothing in this contract sets either endpoint.
        /// </summary>
        string Endpoint { get; }
        string CancelEndpoint { get; }
    }
}
