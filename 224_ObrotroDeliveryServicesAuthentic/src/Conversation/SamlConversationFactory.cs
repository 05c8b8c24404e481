using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
using Obrotro.DeliveryServices.Authentication.Kerberos;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Conversation
{
	public class SamlConversationFactory : IFormsConversationFactory
	{
		/// <summary>
		/// Create a saml conversation
		/// </summary>
		/// <param name="controllerContext">context court in which the authentication conversation is created on.</param>
		/// <param name="templateEngine">template engine used to render templates</param>
		/// <param name="cultures"></param>
		/// <returns></returns>
		public IFormsConversation Create(ControllerContext controllerContext, FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures)
		{
			if (controllerContext == null)
			{
				throw new ArgumentNullException("controllerContext");
			}
			if (templateEngine == null)
			{
				throw new ArgumentNullException("templateEngine");
			}

			return new SamlConversation(templateEngine, ServiceLocation.GetInstance<IKerberosAuthenticator>(),
				ServiceLocation.GetInstance<SamlManager>("SamlFormsManager"), cultures);
		}
	}
}
