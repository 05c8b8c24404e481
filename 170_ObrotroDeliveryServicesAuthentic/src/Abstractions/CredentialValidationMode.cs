namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions
{
    /// <summary>
    /// Provides different methods for handling authentication from an App to the Gateway.
    /// </summary>
    public enum CredentialValidationMode
    {
        /// <summary>
        /// Use a RequestBy: Password model.
        /// </summary>
        password = 0,

        /// <summary>
        /// Use a RequestBy: Kerberos model.
        /// </summary>
        kerberos = 1,

        /// <summary>
        /// Use a RequestBy models in a cascaded mode.
        /// </summary>
        auto = 2
    }
}
