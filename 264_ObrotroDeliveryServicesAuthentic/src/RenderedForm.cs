using System.Web;
using System.Xml;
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
    /// Form is null until it is set, and Complete defaults to false. Neither setter checks the
    /// value it is given.
    /// </summary>
    public class RenderedForm
    {
        public XmlDocument Form { get; set; }
        public bool Complete { get; set; }        
    }
}
