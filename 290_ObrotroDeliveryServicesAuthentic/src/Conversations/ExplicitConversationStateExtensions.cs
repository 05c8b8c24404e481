using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations
{
    /// <summary zh-CN="显式会话状态扩展类。" en-US="ExplicitConversationStateExtensions class.">
    /// ExplicitConversationStateExtensions class.
    /// </summary>
    public static class ExplicitConversationStateExtensions
    {
        #region Private constant indexes
        /// <summary>
        /// The change password action name index.
        /// </summary>
        private const string ChangePasswordActionNameIndex = "explicit:ChangePasswordActionName";

        /// <summary>
        /// The change password controller name index.
        /// </summary>
        private const string ChangePasswordControllerNameIndex = "explicit:ChangePasswordControllerName";

        /// <summary>
        /// The explicit indext.
        /// </summary>
        private const string ExplicitBLIndex = "explicit:ExplicitBL";
        #endregion Private constant indexes

        #region GetChangePasswordActionName

        /// <summary zh-CN="获取更改密码操作名称" en-US="Gets the change password action name">
        /// Gets the change password action name.
        /// </summary>
        /// <param zh-CN="会话状态" en-US="conversationState">conversation state.</param>
        /// <returns zh-CN="更改密码操作名称。" en-US="change password action name.">change password action name.</returns>
        public static string GetChangePasswordActionName(this ConversationState conversationState)
        {
            return conversationState.GetExternal(ChangePasswordActionNameIndex) as string;
        }
        #endregion GetChangePasswordActionName

        #region SetChangePasswordActionName

        /// <summary zh-CN="设置更改密码操作名称" en-US="sets the change password action name">
        /// Sets the change password action name.
        /// </summary>
        /// <param zh-CN="会话状态" en-US="conversationState">conversation state.</param>
        /// <param zh-CN="更改密码操作名称" en-US="changePasswordActionName">change password action name.</param>
        public static void SetChangePasswordActionName(this ConversationState conversationState, string changePasswordActionName)
        {
            conversationState.SetExternal(ChangePasswordActionNameIndex, changePasswordActionName);
        }
        #endregion SetChangePasswordActionName

        #region GetChangePasswordControllerName

        /// <summary zh-CN="获取更改密码控制器名称" en-US="Gets the change password controller name">
        /// Gets the change password controller name.
        /// </summary>
        /// <param zh-CN="会话状态" en-US="conversationState">conversation state.</param>
        /// <returns zh-CN="更改密码控制器名称。" en-US="change password controller name.">change password controller name.</returns>
        public static string GetChangePasswordControllerName(this ConversationState conversationState)
        {
            return conversationState.GetExternal(ChangePasswordControllerNameIndex) as string;
        }
        #endregion GetChangePasswordControllerName

        #region SetChangePasswordControllerName

        /// <summary zh-CN="设置更改密码控制器名称" en-US="sets the change password controller name">
        /// Sets the change password controller name.
        /// </summary>
        /// <param zh-CN="会话状态" en-US="conversationState">conversation state.</param>
        /// <param zh-CN="更改密码控制器名称" en-US="changePasswordControllerName">change password controller name.</param>
        public static void SetChangePasswordControllerName(this ConversationState conversationState, string changePasswordControllerName)
        {
            conversationState.SetExternal(ChangePasswordControllerNameIndex, changePasswordControllerName);
        }
        #endregion SetChangePasswordControllerName

        #region GetExplicit

        /// <summary zh-CN="获取明确的BL" en-US="Gets the explicitBL">
        /// Gets the explicitBL.
        /// </summary>
        /// <param zh-CN="会话状态" en-US="conversationState">conversation state.</param>
        /// <returns>explicitBL object.</returns>
        public static IExplicit GetExplicit(this ConversationState conversationState)
        {
            return conversationState.GetExternal(ExplicitBLIndex) as IExplicit;
        }
        #endregion GetExplicit

        #region SetExplicit

        /// <summary zh-CN="设置为明确" en-US="sets the explicitBL">
        /// Sets the explicitBL.
        /// </summary>
        /// <param zh-CN="会话状态" en-US="conversationState">conversation state.</param>
        /// <param zh-CN="显式bl" en-US="explicitBL">explicit BL.</param>
        public static void SetExplicit(this ConversationState conversationState, IExplicit explicitBL)
        {
            conversationState.SetExternal(ExplicitBLIndex, explicitBL);
        }
        #endregion SetExplicit

        #region GetExternal

        /// <summary zh-CN="获得额外的" en-US="gets external">
        /// Gets external.
        /// </summary>
        /// <param zh-CN="会话状态" en-US="conversationState">conversation state.</param>
        /// <param zh-CN="指数" en-US="index">index.</param>
        /// <returns>object.</returns>
        private static object GetExternal(this ConversationState conversationState, string index)
        {
            if (!conversationState.Extensions.ContainsKey(index))
            {
                return null;
            }

            return conversationState.Extensions[index];
        }
        #endregion GetExternal

        #region SetExternal

        /// <summary zh-CN="集外置" en-US="sets external">
        /// Sets external.
        /// </summary>
        /// <param zh-CN="会话状态" en-US="conversationState">conversation state.</param>
        /// <param zh-CN="指数" en-US="index">index.</param>
        /// <param zh-CN="值" en-US="value">value.</param>
        private static void SetExternal(this ConversationState conversationState, string index, object value)
        {
            if (conversationState.Extensions.ContainsKey(index))
            {
                conversationState.Extensions[index] = value;
                return;
            }

            conversationState.Extensions.Add(index, value);
        }
        #endregion SetExternal
    }
}
