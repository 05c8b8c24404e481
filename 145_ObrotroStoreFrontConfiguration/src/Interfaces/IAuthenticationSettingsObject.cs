namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Represents a config object holding authentication settings
    /// </summary>
    public interface IAuthenticationSettingsObject : IConfigObject
    {
        /// <summary>
        /// Implementers return their copy typed as this interface.
        /// </summary>
        IAuthenticationSettingsObject Clone();
    }
}
