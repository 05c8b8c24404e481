using System;

namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Represents a feature whose settings are kept in a configuration file
    /// </summary>
    public interface IConfigBasedFeature
    {
        Guid FeatureInstanceId { get; }

        Guid TenantId { get; }

        void Save();

        IConfigBasedFeature Clone();

        /// <summary>
        /// PropertyConfigObjectManagerMapItem calls this after a failed validation to discard
        /// in-memory edits.
        /// </summary>
        void Reload();
    }
}
