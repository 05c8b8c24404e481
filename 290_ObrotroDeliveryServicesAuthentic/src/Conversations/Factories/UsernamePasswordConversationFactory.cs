using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories
{
    /// <summary zh-CN="用户名密码会话工厂类" en-US="UsernamePasswordConversationFactory class.">
    /// UsernamePasswordConversationFactory class.
    /// </summary>
    public class UsernamePasswordConversationFactory : IFormsConversationFactory
    {
        #region Create

        /// <summary zh-CN="创建用户名和密码谈话" en-US="Creates a username and password conversation">
        /// Creates a username and password conversation.
        /// </summary>
        /// <param zh-CN="控制器上下文" en-US="controllerContext">A controller context.</param>
        /// <param zh-CN="模板引擎" en-US="templateEngine">The template engine.</param>
        /// <param zh-CN="文化" en-US="cultures">The cultures.</param>
        /// <returns zh-CN="一个UsernamePasswordConversation对象" en-US="a UsernamePasswordConversation object">a UsernamePasswordConversation object.</returns>
        /// <exception cref="ArgumentNullException">ArgumentNullException if the controllerContext or templateEngine is null.</exception>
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

            // Determine the ISelfServiceAccountManagerFactory to use. There are two options: control selection in the conversation itself by "hard-wiring" the type to use,
            // or let the caller specify what type is to be used. If available, this method retrieves the "caller" preference from the controller context.
            // If one is not available, simply passing a null value supports normal login.
            var selfServiceAccountManagerFactory = controllerContext.GetSelfServiceAccountManagerFactory();

            // An expired password may be changed during login.
            bool allowChangeExpiredPassword = true;

            return new UsernamePasswordConversation(
                templateEngine,
                ServiceLocation.GetInstance<ExplicitFactory>().CreateInstance(),
                selfServiceAccountManagerFactory,
                cultures,
                null,
                null,
                allowChangeExpiredPassword);
        }
        #endregion Create
    }
}
