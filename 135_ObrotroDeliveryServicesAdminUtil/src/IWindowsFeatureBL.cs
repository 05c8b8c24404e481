using System;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Available Operations to Deal with Windows Features
    /// </summary>
    public interface IWindowsFeatureBL
    {
        /// <summary>
        /// Find whether the given Feature has been installed
        /// </summary>
        /// <param name="featureName">The FeatureName to check for</param>
        /// <returns>True if the Feature has been installed</returns>
        Boolean IsFeatureInstalled(String featureName);

        /// <summary>
        /// Add the given Feature to the System
        /// </summary>
        /// <param name="featureName">The Feature to Add</param>
        /// <returns>Details of the Operation</returns>
        FeatureOperationResult AddFeature(String featureName);

        /// <summary>
        /// Remove the given Feature from the System
        /// </summary>
        /// <param name="featureName">The Feature to Remove</param>
        /// <returns>Details of the Operation</returns>
        FeatureOperationResult RemoveFeature(String featureName);
    }

    /// <summary>
    /// Immediate Details of the state of the Restart
    /// </summary>
    public enum RestartNeeded
    {
        /// <summary>
        /// Yes means a restart is known to be required after the feature change.
        /// </summary>
        Yes,
        /// <summary>
        /// No means the change has taken effect without a restart.
        /// </summary>
        No,
        /// <summary>
        /// Maybe covers results where the restart state cannot be determined immediately, so
        /// callers should not treat it as No.
        /// </summary>
        Maybe
    }
}
