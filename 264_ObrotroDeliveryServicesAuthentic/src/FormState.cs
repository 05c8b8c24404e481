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
    public enum FormState
    {
        /// <summary>
        /// Rendering is the zero value and so is the default state. Reordering the members changes
        /// the default and any stored numeric values.
        /// </summary>
        Rendering, Processing, Complete,

        // The forms protocol's form states (319): a form is allocated, and so incomplete, until it
        // renders, and processed once it has taken a reply.
        Allocated,
        Incomplete = Allocated,
        Rendered,
        Processed
    }
}
