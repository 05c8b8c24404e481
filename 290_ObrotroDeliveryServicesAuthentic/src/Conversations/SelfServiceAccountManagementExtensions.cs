using System.Web;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations
{
    /// <summary zh-CN="SelfServiceAccountManagementExtensions 类。 用于为自助服务账户管理创建SelfServiceAccountManager的扩展方法" en-US="SelfServiceAccountManagementExtensions class. Extensions methods for creating SelfServiceAccountManager for the self-service account management">
    /// SelfServiceAccountManagementExtensions class.
    /// Extensions methods for creating SelfServiceAccountManager for the self-service account management
    /// </summary>
    public static class SelfServiceAccountManagementExtensions
    {
        #region Public named items

        /// <summary>
        /// Represents the key for storing in the controller context the SelfServiceAccountManager factory to use.
        /// </summary>
        public const string AccountManagementFactoryRouteDataItemName = "accountManagerFactoryName";
        #endregion Public named items

        #region GetSelfServiceAccountManagerFactory
        /// <summary>
        /// Have one chance of resolving the account management factory before giving a proper error.
        /// </summary>
        /// <param name="controllerContext">The context.</param>
        public static ISelfServiceAccountManagerFactory GetSelfServiceAccountManagerFactory(this ControllerContext controllerContext)
        {
            // The factory is looked up by the name given in the route data.
            if (controllerContext.RouteData == null || controllerContext.RouteData.Values == null)
            {
                return null;
            }

            var factoryName = controllerContext.RouteData.Values[AccountManagementFactoryRouteDataItemName] as string;
            return string.IsNullOrWhiteSpace(factoryName) ? null : ServiceLocation.GetInstanceOrDefault<ISelfServiceAccountManagerFactory>(factoryName);
        }
        #endregion GetSelfServiceAccountManagerFactory
    }
}
