using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Security.Messages;
using System.Web;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations
{
    /// <summary zh-CN="用户名密码会话类，此类表示带有自助帐户管理功能的用户名密码会话。" en-US="UsernamePasswordConversation class. This class represents the username/password conversation with self-service account management.">
    /// UsernamePasswordConversation class.
    /// This class represents the username/password conversation with self-service account management.
    /// </summary>
    public class UsernamePasswordConversation : ExplicitConversation
    {
        #region Variables
        /// <summary zh-CN="旧密码允许更改标志" en-US="AllowChangeExpiredPassword flag">AllowChangeExpiredPassword flag.</summary>
        protected readonly bool AllowChangeExpiredPassword;
        #endregion Variables

        #region UsernamePasswordConversation with account self-service management

        /// <summary zh-CN="初始化UsernamePasswordConversation类的新实例。" en-US="Initializes a new instance of the UsernamePasswordConversation class with account self-service management.">
        /// Initializes a new instance of the <see cref="UsernamePasswordConversation"/> class with account self-service management.
        /// </summary>
        /// <param zh-CN="模板引擎" en-US="templateEngine">The template engine.</param>
        /// <param zh-CN="显式的bl" en-US="explicitBL">The explicit BL.</param>
        /// <param zh-CN="自助服务账户管理工厂" en-US="selfServiceAccountManagementFactory">The self-service account management factory.</param>
        /// <param zh-CN="文化" en-US="cultures">The cultures.</param>
        /// <param zh-CN="要求凭证类型" en-US="requiredCredentialTypes">The required credential types. UsernamePasswordForm.CredentialTypes by default. If selfServiceAccountManagerFactory is specified, its required credential types are combined with the specified required credential types.</param>
        /// <param zh-CN="所需栏目类型" en-US="requiredLabelTypes">The required label types. UsernamePasswordForm.LabelTypes by default. If selfServiceAccountManagerFactory is specified, its required lable types are combined with the specified required lable types.</param>
        /// <param zh-CN="allowChangeExpiredPasswordIfConfigured" en-US="allowChangeExpiredPasswordIfConfigured">Whether to allow change password if password has expired</param>
        public UsernamePasswordConversation(FormsTemplateEngine templateEngine
                                            , IExplicit explicitBL
                                            , ISelfServiceAccountManagerFactory selfServiceAccountManagementFactory
                                            , IEnumerable<CultureInfo> cultures
                                            , IEnumerable<string> requiredCredentialTypes = null
                                            , IEnumerable<string> requiredLabelTypes = null
                                            , bool allowChangeExpiredPasswordIfConfigured = true)
            : base(templateEngine, 
                   explicitBL, 
                   selfServiceAccountManagementFactory, 
                   cultures, 
                   BuildRequiredCredentialTypes(requiredCredentialTypes, selfServiceAccountManagementFactory), 
                   BuildRequiredLabelTypes(requiredLabelTypes, selfServiceAccountManagementFactory))
        {
            this.AllowChangeExpiredPassword = allowChangeExpiredPasswordIfConfigured;
        }
        #endregion UsernamePasswordConversation

        #region UsernamePasswordConversation

        /// <summary zh-CN="初始化UsernamePasswordConversation类的新实例。 此构造函数是初始化没有帐户自助管理功能的UsernamePasswordConversation实例的便捷方法，并调用主构造函数。" en-US="Initializes a new instance of the UsernamePasswordConversation class. This constructor is a convenient way of initializing an instance of UsernamePasswordConversation without account self-service management capabilities, and calls the main constructor.">
        /// Initializes a new instance of the <see cref="UsernamePasswordConversation" /> class. 
        /// This constructor is a convenient way of initializing an instance of UsernamePasswordConversation without account
        /// self-service management capabilities, and calls the main constructor.
        /// </summary>
        /// <param zh-CN="模板引擎" en-US="templateEngine">The template engine.</param>
        /// <param zh-CN="显式的bl" en-US="explicitBL">The explicit BL.</param>
        /// <param zh-CN="文化" en-US="cultures">The cultures.</param>
        /// <param zh-CN="要求凭证类型" en-US="requiredCredentialTypes">The required credential types. UsernamePasswordForm.CredentialTypes by default. If selfServiceAccountManagerFactory is specified, its required credential types are combined with the specified required credential types.</param>
        /// <param zh-CN="所需栏目类型" en-US="requiredLabelTypes">The required label types. UsernamePasswordForm.LabelTypes by default. If selfServiceAccountManagerFactory is specified, its required lable types are combined with the specified required lable types.</param>
        /// <param zh-CN="allowChangeExpiredPasswordIfConfigured" en-US="allowChangeExpiredPasswordIfConfigured">Whether to allow change password if password has expired</param>
        public UsernamePasswordConversation(FormsTemplateEngine templateEngine
                                            , IExplicit explicitBL
                                            , IEnumerable<CultureInfo> cultures
                                            , IEnumerable<string> requiredCredentialTypes = null
                                            , IEnumerable<string> requiredLabelTypes = null
                                            , bool allowChangeExpiredPasswordIfConfigured = true)
            : this(templateEngine, explicitBL, null, cultures, BuildRequiredCredentialTypes(requiredCredentialTypes, null), BuildRequiredLabelTypes(requiredLabelTypes, null), allowChangeExpiredPasswordIfConfigured)
        {
        }
        #endregion UsernamePasswordConversation

        #region GetInitialForm

        /// <summary zh-CN="获取第一个登录表单，包括自助帐户管理。" en-US="Gets the first login form including self-service account management.">
        /// Gets the first login form including self-service account management.
        /// </summary>
        /// <returns zh-CN="一个UserNamePasswordForm对象。" en-US="a UserNamePasswordForm object.">a UserNamePasswordForm object.</returns>
        protected override IForm GetInitialForm()
        {
            return new UsernamePasswordForm(
                    this.TemplateEngine,
                    this.Cultures,
                    this.Explicit,
                    this.SelfServiceAccountManager,
                    this.Endpoint,
                    this.CancelEndpoint,
                    this.AllowChangeExpiredPassword,
                    true);
        }
        #endregion GetInitialForm

        #region Build required credential and label type lists
        
        /// <summary>
        /// Combine the required credential types - conversation built-in's required UsernamePasswordForm.CredentialTypes
        /// plus any
        /// that would be provided if a self-service account management factory were in use. Generic, non-provider-specific, support for
        /// self-service account management is achieved by having any credentials supplied by the particular provider implementation 
        /// added to the set of builting-in credential types that are normally supported.
        /// </summary>
        /// <param zh-CN="需要证书类型" en-US="requiredCredentialTypes">The required credential types.</param>
        /// <param zh-CN="自助服务账户管理工厂" en-US="selfServiceAccountManagerFactory">The self-service account manager factory. Can be null.</param>
        /// <returns>The combined list of required credential types.</returns>
        protected static IEnumerable<string> BuildRequiredCredentialTypes(IEnumerable<string> requiredCredentialTypes, ISelfServiceAccountManagerFactory selfServiceAccountManagerFactory)
        {
            // Built in: UserNamePasswordForm supports several cred types.
            requiredCredentialTypes = requiredCredentialTypes ?? UsernamePasswordForm.CredentialTypes;

            if (selfServiceAccountManagerFactory != null)
            {
                // Add the additional ones that the SelfServiceAccountManagerFactory demands. Ensure no duplicates.
                var credentialTypes = requiredCredentialTypes.Union(selfServiceAccountManagerFactory.RequiredCredentialTypes).ToArray();
                return credentialTypes;
            }

            return requiredCredentialTypes;
        }

        /// <summary>
        /// Combine the required label types - conversation built-in's required UsernamePasswordForm.LabelTypes
        /// plus any
        /// that would be provided if a self-service account management factory were in use. Generic, non-provider-specific, support for
        /// self-service account management is achieved by having any labels supplied by the particular provider implementation 
        /// added to the set of builting-in label types that are normally supported.
        /// </summary>
        /// <param zh-CN="requiredLabelTypes" en-US="requiredLabelTypes">列表所需的标签类型</param>
        /// <param zh-CN="自助服务账户管理工厂" en-US="selfServiceAccountManagerFactory">The self-service account manager factory. Can be null.</param>
        /// <returns>The combined list of required label types.</returns>
        protected static IEnumerable<string> BuildRequiredLabelTypes(IEnumerable<string> requiredLabelTypes, ISelfServiceAccountManagerFactory selfServiceAccountManagerFactory)
        {
            // Built in: UserNamePasswordForm supports several label types.
            requiredLabelTypes = requiredLabelTypes ?? UsernamePasswordForm.LabelTypes;

            if (selfServiceAccountManagerFactory != null)
            {
                // Add the additional ones that the SelfServiceAccountManagerFactory demands. Ensure no duplicates.
                var credentialTypes = requiredLabelTypes.Union(selfServiceAccountManagerFactory.RequiredLabelTypes).ToArray();
                return credentialTypes;
            }

            return requiredLabelTypes;
        }
        #endregion Build lists of credentials and lables that deamnded by an account self-service management factory
    }
}
