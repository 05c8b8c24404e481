namespace com.obrotro.wing.core
{
	/// <summary>
	/// Reports which cloud-managed features are turned on.
	/// </summary>
	public interface ICloudFeatureService
	{
		/// @param feature The name of the cloud-managed feature (e.g. "mandatory-store", "detect-only-booster")
		/// @return true if the feature is both supported and enabled.  false will be returned for all non-cloud stores.
		bool IsFeatureEnabled(string feature);

		/// Get the entire list of enabled feature-flags.  
		/// The return value functions like a list, but will return null (rather than an empty list) for cases where the all features are off.
		/// @return The list of enabled features, or null if all of the features are disabled.
		string[] GetEnabledFeatures();
	}
}
