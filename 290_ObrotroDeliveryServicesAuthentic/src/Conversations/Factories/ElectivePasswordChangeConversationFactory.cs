using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories
{
    /// <summary zh-CN="明确密码更改会话工厂类" en-US="An ElectivePasswordChangeConversationFactory class.">
    /// An ElectivePasswordChangeConversationFactory class.
    /// </summary>
    public class ElectivePasswordChangeConversationFactory : IFormsConversationFactory
    {
        #region Create

        /// <summary zh-CN="创建一个密码更改会话" en-US="Creates a elective password change conversation">
        /// Creates a elective password change conversation.
        /// </summary>
        /// <param zh-CN="controllerContext" en-US="controllerContext">A controller context.</param>
        /// <param zh-CN="模板引擎" en-US="templateEngine">The template engine.</param>
        /// <param zh-CN="文化" en-US="cultures">The cultures.</param>
        /// <returns zh-CN="密码更改会话" en-US="password change conversation">a password change conversation.</returns>
        /// <exception zh-CN="ArgumentNullException templateEngine，文化或controllerContext为空。 ArgumentOutOfRangeException如果没有可用的IObneZoConsumer" en-US="ArgumentNullException if the templateEngine or controllerContext is null. ArgumentOutOfRangeException if there is no IObneZoConsumer available.">
        /// ArgumentNullException if the templateEngine or controllerContext is null.
        /// ArgumentOutOfRangeException if there is no IObneZoConsumer available.
        /// </exception>
        public IFormsConversation Create(ControllerContext controllerContext, FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures)
        {
            if (controllerContext == null)
            {
                throw new ArgumentNullException("controllerContext");
            }

            // Determine the IObneZoConsumer where the BL info can be retrieved.
            var obneZoConsumer = controllerContext.Controller as IObneZoConsumer;
            if (obneZoConsumer == null)
            {
                throw new ArgumentOutOfRangeException("controllerContext");
            }

            if (templateEngine == null)
            {
                throw new ArgumentNullException("templateEngine");
            }

            // Note that we don't pass a self-service account management factory.
            return new ElectiveChangePasswordConversation(
                templateEngine,
                ServiceLocation.GetInstance<ExplicitFactory>().CreateInstance(),
                obneZoConsumer.ClaimsPrincipal,
                cultures);
        }
        #endregion Create
    }
}
