using System.Configuration;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config
{
    /// <summary>
    /// An opened configuration file: its sections and section groups, and saving it back.
    /// </summary>
    public interface IConfiguration
    {
        ConfigurationSectionGroup GetSectionGroup(string sectionGroupName);

        ConfigurationSection GetSection(string sectionName);

        void Save();
    }
}
