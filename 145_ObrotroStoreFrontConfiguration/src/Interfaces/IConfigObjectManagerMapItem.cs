using System;

namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Holds the actions that populate and save a config object from a configuration section
    /// </summary>
    public interface IConfigObjectManagerMapItem
    {
        /// <summary>
        /// Both actions receive the managed object as object and cast it themselves.
        /// </summary>
        Action<object, IConfigManagementSection> Populator { get; }

        Action<object, IConfigManagementSection> Saver { get; }
    }
}
