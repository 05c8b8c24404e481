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
    public enum FormResult
    {
        /// <summary>
        /// moreInfo is the zero value, so a default FormResult reads as moreInfo. Reordering the
        /// members changes that default.
        /// </summary>
        moreInfo, fail, success, canceled,

        // The forms protocol engine's names (319): a result that asks for the next form is Pending,
        // and the names that mean the same stand for it.
        Pending = moreInfo,
        Success = success,
        Cancelled = canceled,
        UnrecoverableFailure = fail,
        Failure = fail,
        FormRendered = Pending,
        NeedMoreInformation = Pending,
        NextFormCreated = Pending,
        CurrentFormFailed = fail
    }
}
