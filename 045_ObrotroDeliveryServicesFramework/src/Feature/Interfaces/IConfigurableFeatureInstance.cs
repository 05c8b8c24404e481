
namespace Obrotro.DeliveryServices.Framework.Feature.Interfaces
{
    /// <summary>
    /// An instance that may or may not need contain its own configuration.
    /// </summary>
    public interface IConfigurableFeatureInstance
    {
        /// <summary>
        /// The location the feature instance is to be installed at
        /// </summary>
        string Path
        {
            // Install location; configuration may be kept apart from it at the config location.
            get;
        }


        /// <summary>
        /// The location of the configuration store
        /// </summary>
        string ConfigLocation
        {
            get;
        }


        /// <summary>
        /// The type name of the config data. A special parameter type must be used as the data may not be available on the remote machine.
        /// </summary>
        string ConfigTypeName
        {
            // A name rather than a Type, so it can be passed on without the type having to load on
            // the remote machine.
            get;
        }
    }
}
