using System;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// Points ConfigurationUtil.OverrideConfiguration at the given configuration until disposed,
    /// then restores the source that was set before.
    /// </summary>
    public sealed class ConfigurationOverride : IDisposable
    {
        private readonly System.Configuration.Configuration previous;

        public ConfigurationOverride(System.Configuration.Configuration configuration)
        {
            previous = ConfigurationUtil.OverrideConfiguration;
            ConfigurationUtil.OverrideConfiguration = configuration;
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = previous;
        }
    }
}
