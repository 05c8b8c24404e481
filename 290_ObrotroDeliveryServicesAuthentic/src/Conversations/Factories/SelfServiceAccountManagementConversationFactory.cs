using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories
{
    /// <summary zh-CN="对话框工厂类" en-US="SelfServiceAccountManagementConversationFactory class.">
    /// SelfServiceAccountManagementConversationFactory class.
    /// </summary>
    public class SelfServiceAccountManagementConversationFactory : IFormsConversationFactory
    {
        #region Create

        /// <summary zh-CN="创建一个自助服务帐户管理会话。" en-US="Creates a self-service account management conversation.">
        /// Creates a self-service account management conversation.
        /// </summary>
        /// <param zh-CN="控制器上下文" en-US="controllerContext">A controller context.</param>
        /// <param zh-CN="模板引擎" en-US="templateEngine">The template engine.</param>
        /// <param zh-CN="文化" en-US="cultures">The cultures.</param>
        /// <returns zh-CN="会话" en-US="conversation">a conversation.</returns>
        public IFormsConversation Create(ControllerContext controllerContext, FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures)
        {
            // Determine the IObneZoConsumer where the BL info can be retrieved.
            if (controllerContext == null)
            {
                throw new ArgumentNullException("controllerContext");
            }

            var obneZoConsumer = controllerContext.Controller as IObneZoConsumer;
            if (obneZoConsumer == null)
            {
                throw new ArgumentOutOfRangeException("controllerContext");
            }

            if (templateEngine == null)
            {
                throw new ArgumentNullException("templateEngine");
            }

            // Determine the ISelfServiceAccountManagerFactory to use. This method retrieves the "caller" preference from the controller context.
            var selfServiceAccountManagerFactory = controllerContext.GetSelfServiceAccountManagerFactory();
            if (selfServiceAccountManagerFactory == null)
            {
                throw new ArgumentNullException("selfServiceAccountManagementFactory");
            }

            return new SelfServiceAccountManagementConversation(
                templateEngine,
                ServiceLocation.GetInstance<ExplicitFactory>().CreateInstance(),
                selfServiceAccountManagerFactory,
                obneZoConsumer.ClaimsPrincipal,
                cultures);
        }
        #endregion Create
    }
}
