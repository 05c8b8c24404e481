using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Properties;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Controllers;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations
{
    /// <summary zh-CN="显式表单共享会话模块处理提供程序特定的凭据验证。" en-US="The explicit forms common conversation module handles provider specific credential verification.">
    /// The explicit forms common conversation module handles provider specific credential verification.
    /// </summary>
    public class ExplicitConversationEngine : ConversationEngine
    {
        #region Constructors and destructor

        #region ExplicitConversationEngine

        /// <summary zh-CN="初始化显式表单公共会话引擎类的新实例。" en-US="Initializes a new instance of the ExplicitConversationEngine class.">
        /// Initializes a new instance of the <see cref="ExplicitConversationEngine"/> class.
        /// </summary>
        /// <param zh-CN="控制器" en-US="controller">controller.</param>
        public ExplicitConversationEngine(ControllerBase controller)
            : base(controller)
        {
        }

        #endregion ExplicitConversationEngine
        #endregion Constructors

        #region Public static fields

        /// self-service account management controller route data item names

        /// <summary zh-CN="ChangePassword 控制器名称。" en-US="change password controller name.">
        /// change password controller name.
        /// </summary>
        public static readonly string ChangePasswordControllerRouteDataItemName =
            "changePasswordController";

        /// <summary zh-CN="更改用户密码操作名称" en-US="change password action name.">
        /// change password action name.
        /// </summary>
        public static readonly string ChangePasswordActionRouteDataItemName =
            "changePasswordAction";

        #endregion Public static fields

        #region Private static fields

        /// <summary zh-CN="表单协议跟踪器" en-US="FormsProtocolTracer">
        /// The forms protocol tracer.
        /// </summary>
        private static Obrotro.DeliveryServices.Diagnostics.Tracer FormsProtocolTracer
        {
            get
            {
                return FormsProtocol.Diagnostics.TraceHelper.Tracer;
            }
        }
        #endregion Private static fields

        #region Implementation of ConversationEngine

        /// <summary zh-CN="获取请求令牌响应内容，根据已验证的凭据生成可用于为用户准备登录Web应用程序的表单协议响应内容。" en-US="Gets the request token response content, which is a forms protocol response content, which can be used to prepare the web application for the user to login with a verified credentials.">
        /// Gets the request token response content, which is a forms protocol response content, 
        /// which can be used to prepare the web application for the user to login with a verified credentials.
        /// </summary>
        /// <param zh-CN="httpContext" en-US="httpContext">the http context.</param>
        /// <param zh-CN="conversationState" en-US="conversationState">the conversation state.</param>
        /// <param zh-CN="result" en-US="result">authentication result.</param>
        /// <returns zh-CN="如果身份验证返回不支持的结果，则返回请求令牌响应内容或null。" en-US="request token response content or null, if the authentication returns unsupported result.">
        /// request token response content or null, if the authentication returns unsupported result.
        /// </returns>
        /// <exception cref="ArgumentNullException">ArgumentNullException if the conversationState is null.</exception>
        protected override object GetRequestTokenResponse(
            HttpContextBase httpContext,
            ConversationState conversationState,
            AuthenticationResult result)
        {
            if (result == null)
            {
                // Nothing to do here.
                return null;
            }

            if (conversationState == null)
            {
                throw new ArgumentNullException("conversationState");
            }

            var updateInfo = new CredentialUpdateInfo();
            string changePasswordActionName = conversationState.GetChangePasswordActionName();

            FormsProtocolTracer.WriteVerbose("ChangePasswordActionName: {0}", changePasswordActionName);

            if (!string.IsNullOrEmpty(changePasswordActionName))
            {
                FormsProtocolTracer.WriteVerbose("Password info is{0} null", result.PasswordInfo == null ? string.Empty : " not");
                // Set password expiration during pre-logon, so that Storefront can prompt the password expiration info during Storefront login.
                if (result.PasswordInfo != null && result.PasswordInfo.CanChangePassword && result.PasswordInfo.PasswordExpiryWarning != null)
                {
                    updateInfo.SetExpirationTime(result.PasswordInfo.PasswordExpiryWarning.ExpiryTime);
                }

                IExplicit explicitBL = conversationState.GetExplicit();
                if (result.PasswordInfo != null && result.PasswordInfo.CanChangePassword && explicitBL.Settings.AllowUserPasswordChange == AllowPasswordChangeValue.Always)
                {
                    string changePasswordControllerName = conversationState.GetChangePasswordControllerName();
                    FormsProtocolTracer.WriteVerbose("ChangePasswordControllerName: {0}", changePasswordControllerName);

                    if (!string.IsNullOrEmpty(changePasswordControllerName))
                    {
                        var routeDataValues = new RouteValueDictionary
                        {
                            {"action", changePasswordActionName},
                            {"controller", changePasswordControllerName}
                        };

                        // equality comparer for route values has been removed through MVC5, so we need to pass the endpoint to the resolver.
                        var absoluteRouteResolver = new MvcAbsoluteRouteResolver(Controller.ControllerContext.RequestContext);
                        var absoluteUrl = absoluteRouteResolver.ResolveRoute(
                            routeDataValues,
                            string.Format(
                                    "{0}.{1}",
                                    changePasswordControllerName,
                                    changePasswordActionName));
                        if (absoluteUrl != null)
                        {
                            FormsProtocolTracer.WriteVerbose("Setting change password url: {0}", absoluteUrl);
                            updateInfo.UpdateServiceUrl = absoluteUrl;
                        }
                    }
                }
            }

            var responseFactory = new RequestTokenResponseFactory(
                    conversationState.TokenIssuingService,
                    httpContext,
                    conversationState.RequestToken,
                    result,
                    conversationState.ClaimsFactory,
                    updateInfo);

            return responseFactory.Create();
        }

        #endregion Implementation of ConversationEngine

        #region CreateExplicit

        /// <summary zh-CN="创建析取实例" en-US="Creates the explicit instance">
        /// Creates the explicit instance.
        /// </summary>
        protected IExplicit CreateExplicit()
        {
            var explicitFactory = ServiceLocation.GetInstanceOrDefault<ExplicitFactory>();
            if (explicitFactory == null)
            {
                LogConfigurationError(Resources.ExplicitFactoryNotFoundInServiceLocator);
            }

            return explicitFactory.CreateInstance();
        }
        #endregion CreateExplicitFactory

        #region CreateConversationState

        /// <summary zh-CN="创建会话状态" en-US="Creates the conversation state">
        /// Creates the conversation state.
        /// </summary>
        /// <param zh-CN="requestToken" en-US="requestToken">The request token.</param>
        /// <param zh-CN="tokenIssuingService" en-US="tokenIssuingService">The token issuing service.</param>
        /// <param zh-CN="claimsFactory" en-US="claimsFactory">The claims factory.</param>
        /// <returns>a conversation state.</returns>
        protected override ConversationState CreateConversationState(RequestToken requestToken, ITokenService tokenIssuingService, IClaimsFactory claimsFactory)
        {
            FormsTemplateEngine templateEngine = GetTemplateEngine();
            ConversationState conversationState = new ConversationState 
                                                      {
                                                          CurrentConversation = GetNamedConversation(templateEngine), 
                                                          RequestToken = requestToken, 
                                                          TemplateEngine = templateEngine, 
                                                          TokenIssuingService = tokenIssuingService, 
                                                          ClaimsFactory = claimsFactory
                                                      };

            conversationState.SetChangePasswordActionName(GetRouteDataString(ChangePasswordActionRouteDataItemName));
            var changePasswordControllerName = GetRouteDataString(ChangePasswordControllerRouteDataItemName);
            conversationState.SetChangePasswordControllerName(!string.IsNullOrEmpty(changePasswordControllerName) ? changePasswordControllerName : ControllerName);
            conversationState.SetExplicit(CreateExplicit());

            return conversationState;
        }
        #endregion // CreateConversationState
    }
}
