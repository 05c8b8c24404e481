namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Represents a configuration section that reads and writes a config object
    /// </summary>
    public interface IConfigManagementSection : IConfigManagement
    {
        /// <summary>
        /// The key ConfigObjectManager looks up in its map and in IgnoreSections.
        /// </summary>
        string SectionName { get; }
    }
}
