/*
 * Used when no feature toggle service is registered: the snapshot comes back empty, yet every
 * named feature reports enabled.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.FeatureToggle;

namespace Obrotro.DeliveryServices.CloudServices.Interfaces
{
    public class NullFeatureToggleState : IFeatureToggleState
    {
        public ReadOnlyDictionary<string, FeatureState> GetFeatureStatesSnapshot()
        {
            var readonlyDictionary = new ReadOnlyDictionary<string, FeatureState>();
            return readonlyDictionary;
        }

        /// <summary>
        /// Returns true for any name, so an unregistered toggle never hides a feature.
        /// </summary>
        public bool IsEnabled(string name)
        {
            //Make features ON if FTS is not registered.
            return true;
        }
    }
}
