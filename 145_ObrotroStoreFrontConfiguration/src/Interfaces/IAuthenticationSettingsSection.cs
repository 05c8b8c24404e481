namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Represents a configuration section that reads and writes authentication settings
    /// </summary>
    public interface IAuthenticationSettingsSection : IConfigManagementSection
    {
    }
}
