using System;
using Obrotro.DeliveryServices.PasswordManager.Configuration.Model;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager
{
    /// <summary>
    /// Builds password manager wrappers from one set of settings, fixed when the factory is
    /// constructed.
    /// </summary>
    public class PasswordManagerWrapperFactory : IPasswordManagerFactory
    {
        /// <summary>
        /// Gets the password manager settings.
        /// </summary>
        /// <value>The settings.</value>
        public PasswordManagerSettings Settings { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordManagerWrapperFactory" /> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public PasswordManagerWrapperFactory(PasswordManagerSettings settings)
        {
            // Rejected here so that Create never hands out a wrapper without settings.
            if (null == settings)
            {
                throw new ArgumentNullException("settings");
            }

            this.Settings = settings;
        }


        /// <summary>
        /// Creates this instance.
        /// </summary>
        /// <returns>IPasswordManager.</returns>
        public IPasswordManager Create()
        {
            // Each call returns a new wrapper, and every wrapper gets the settings passed to the
            // constructor.
            return new PasswordManagerWrapper
            {
                Settings = this.Settings
            };
        }
    }
}
