namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Represents a configuration section that reads and writes roaming settings
    /// </summary>
    public interface IRoamingSettingsSection : IConfigManagementSection
    {
    }
}
