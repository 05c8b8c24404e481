using Obrotro.DeliveryServices.PasswordManager.Configuration.Model;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager
{
    /// <summary>
    /// Facilitates and encapsulates the creation of password manager objects
    /// </summary>
    public interface IPasswordManagerFactory
    {
        /// <summary>
        /// Gets the Password Manager settings
        /// </summary>
        PasswordManagerSettings Settings { get; }

        /// <summary>
        /// Creates a new password manager that behaves according to the behavior specified in the settings
        /// </summary>
        /// <returns>a new <see cref="IPasswordManager" /></returns>
        IPasswordManager Create();
    }
}
