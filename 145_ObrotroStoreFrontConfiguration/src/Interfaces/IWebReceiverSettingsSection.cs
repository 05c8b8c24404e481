namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Represents a configuration section that reads and writes web client settings
    /// </summary>
    public interface IWebReceiverSettingsSection : IConfigManagementSection
    {
    }
}
