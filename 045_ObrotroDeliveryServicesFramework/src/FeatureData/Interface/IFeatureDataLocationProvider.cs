namespace Obrotro.DeliveryServices.Framework.FeatureData.Interface
{
    /// <summary>
    /// Supplies the location of the feature data store; callers should ask again each time rather
    /// than keep the value.
    /// </summary>
    public interface IFeatureDataLocationProvider
    {
        /// <summary>
        /// Returns the Path to the data source (at the time of call, value maybe changing so not for caching)
        /// </summary>
        string GetRepositoryPath();
    }
}
