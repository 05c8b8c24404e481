/*
 * Declares a factory that builds an IFormsConversation from the current controller context, a
 * forms template engine and a set of cultures.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces
{
    public interface IFormsConversationFactory
    {
        IFormsConversation Create(ControllerContext controllerContext,
                                  FormsTemplateEngine templateEngine,
                                  IEnumerable<CultureInfo> cultures);
    }
}
