using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Framework.FeatureToggle
{
    /// <summary>
    /// Use to check the current state of Feature Toggle
    /// </summary>
    public interface IFeatureToggleState
    {
        /// <summary>
        /// Save the feature state to a snapshot within Session manager
        /// </summary>
        ReadOnlyDictionary<string, FeatureState> GetFeatureStatesSnapshot();


        /// <summary>
        /// Reports whether the named feature toggle is on now; the snapshot method gives a fixed
        /// copy of all states.
        /// </summary>
        bool IsEnabled(string name);
    }
}
