using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Framework.FeatureToggle;

namespace Obrotro.DeliveryServices.Framework.Interfaces
{
    /// <summary>
    /// Feature Data during Session
    /// </summary>
    public interface IFeatureDataController
    {
        /// <summary>
        /// Retrieves the Feature State for current session
        /// </summary>
        ReadOnlyCollection<FeatureState> FeatureStates { get; }


        /// <summary>
        /// Names of the states held now, in step with FeatureStates.
        /// </summary>
        ReadOnlyCollection<string> FeatureStatesName { get; }


        /// <summary>
        /// Gets a single state by name from the current session collection.
        /// </summary>
        FeatureState GetFeatureState(string name);


        /// <summary>
        /// Sets the Feature State for code to access and use
        /// </summary>
        void SetFeatureState(IEnumerable<FeatureState> states);


        /// <summary>
        /// remove a Feature state from collection
        /// </summary>
        void RemoveFeatureState(string name);


        /// <summary>
        /// Clear Feature state in current Session
        /// </summary>
        void ResetFeatureState();


        /// <summary>
        /// Ensures that the current feature data is written to it's serviceable storage
        /// </summary>
        void Save();


        /// <summary>
        /// Replaces the current feature data with what is in it's serviceable storage.
        /// </summary>
        void Reload();
    }
}
