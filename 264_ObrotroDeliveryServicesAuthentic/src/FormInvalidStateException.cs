using System;
using System.Web;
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
    /// A separate type from ConversationInvalidStateException, so a catch block can tell a single
    /// form's failure from the conversation's.
    /// </summary>
    public class FormInvalidStateException : Exception
    {
        public FormInvalidStateException() { }
        public FormInvalidStateException(string message) : base(message) { }
        public FormInvalidStateException(string message, Exception inner) : base(message, inner) { }        
    }
}
