/*
 * Holds the string constant naming the webview credential type.
 */
namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation
{
    public static class WebViewCredentialType
    {
        public const string WebViewType = "webview";
    }
}
