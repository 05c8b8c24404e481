namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Represents a configuration section that reads and writes store settings
    /// </summary>
    public interface IStoreSettingsSection : IConfigManagementSection
    {
    }
}
