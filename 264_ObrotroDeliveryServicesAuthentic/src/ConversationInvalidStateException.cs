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
    /// Conversation-level counterpart of FormInvalidStateException. The message and inner-exception
    /// constructors mirror System.Exception, so a wrapped cause stays available through
    /// InnerException.
    /// </summary>
    public class ConversationInvalidStateException : Exception
    {
        public ConversationInvalidStateException() { }
        public ConversationInvalidStateException(string message) : base(message) { }
        public ConversationInvalidStateException(string message, Exception inner) : base(message, inner) { }        
    }
}
