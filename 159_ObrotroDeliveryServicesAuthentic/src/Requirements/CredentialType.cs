namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements
{
    /// <summary>
    /// The strings that are supported as credential types.
    /// </summary>
    public static class CredentialType
    {
        /// <summary>
        /// Nothing.
        /// </summary>
        public static readonly string None = "none";


        /// <summary>
        /// Username.
        /// </summary>
        public static readonly string Username = "username";

        /// <summary>
        /// A domain the username is a member of.
        /// </summary>
        public static readonly string Domain = "domain";

        /// <summary>
        /// A password.
        /// </summary>
        public static readonly string Password = "password";

        /// <summary>
        /// A new password.
        /// </summary>
        public static readonly string NewPassword = "newpassword";

        /// <summary>
        /// A passcode.
        /// </summary>
        public static readonly string Passcode = "passcode";

        /// <summary>
        /// Whether the credentials should be saved.
        /// </summary>
        public static readonly string SaveCredentials = "savecredentials";

        /// <summary>
        /// Free format text.
        /// </summary>
        public static readonly string Text = "textcredential";

        /// <summary>
        /// WebView (a web browser view within a requirement)
        /// </summary>
        public static readonly string WebView = "webview";
    }
}
