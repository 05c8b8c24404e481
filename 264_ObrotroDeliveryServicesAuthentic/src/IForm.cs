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
    public interface IForm
    {
        /*
         * Required Interface Methods)
         * 
         * - RenderedForm GetNextForm() - generate and return the next form to be displayed to the user
         * - FormResult ProcessFormResponse(...) - process the user's response and determine if we have enough
         *      credentials to begin to authenticate.
         * 
         * - IEnumerable<string> RequiredCredentialTypes - return list of CredentialType identifiers 
         */

        RenderedForm GetNextForm();
        /// <summary>
        /// Takes HttpContextBase rather than HttpContext, so a test can pass a substitute context.
        /// </summary>
        FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData);
        
        /// <summary>
        /// Typed as IEnumerable, so an implementation may return a lazy sequence that is rebuilt on
        /// each enumeration.
        /// </summary>
        IEnumerable<string> RequiredCredentialTypes { get; }
        /// <summary>
        /// Get-only here. Only the implementation changes the state.
        /// </summary>
        FormState State { get; }
    }
}
