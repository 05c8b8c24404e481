using System;
using System.Collections.Specialized;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations
{
    /// <summary>
    /// The conversation's steps through its current form: the form that Start created renders, takes the
    /// client's reply, and is dropped once a complete form has rendered.
    /// </summary>
    public partial class FormsConversationBase
    {
        /// <summary>
        /// The first form of the conversation; each conversation gives its own.
        /// </summary>
        protected virtual IForm GetInitialForm()
        {
            throw new NotSupportedException();
        }

        public virtual RenderedForm GetNextForm()
        {
            if (CurrentForm == null) { throw new ConversationInvalidStateException(); }

            RenderedForm result = CurrentForm.GetNextForm();
            if (result.Complete)
            {
                CurrentForm = null;
            }
            return result;
        }

        public virtual FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            if (CurrentForm == null) { throw new ConversationInvalidStateException(); }

            return CurrentForm.ProcessFormResponse(httpContext, formData);
        }

        public virtual FormResult Cancel(HttpContextBase httpContext)
        {
            return FormResult.Cancelled;
        }
    }
}
