namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication
{
    using System;
    using Obrotro.DeliveryServices.Admin.Authentication.Model;

    /// <summary>
    /// Event arguments for when authentication method is modified.
    /// </summary>
    public class AuthenticationMethodModifiedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the authentication package.
        /// </summary>
        /// <value>The authentication package.</value>
        public AuthenticationPackage AuthenticationPackage { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the authentication method was installed or uninstalled.
        /// </summary>
        /// <value><c>true</c> if installed; otherwise, <c>false</c>.</value>
        public bool Installed { get; private set; }

        /// <summary>
        /// Initializes a new instance of the AuthenticationMethodModifiedEventArgs class.
        /// </summary>
        /// <param name="item">The authentication item.</param>
        /// <param name="installed">if set to <c>true</c> item was installed; <c>false</c> if item was uninstalled.</param>
        public AuthenticationMethodModifiedEventArgs(AuthenticationPackage item, bool installed)
        {
            // No null check is made on the package, so handlers should be prepared for a null
            // AuthenticationPackage.
            this.AuthenticationPackage = item;
            // Distinguishes the two directions of the event: true when the method was added, false
            // when it was removed.
            this.Installed = installed;
        }
    }
}
