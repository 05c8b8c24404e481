namespace com.obrotro.wi.config {

	/// this takes in one parameter the new configuration
	/// - This object will only be called upon a configuration change.
	/// - It will happen outside of the lock on the configuration s swap-in/swap-out so it is not guaranteed to be atomic with the configuration swapping
	/// - however access to the data returned by Configuration.registerHandler is atomic with another reload.
	public interface ReloadHandler { 
		/// <summary>
		/// Runs outside the configuration swap lock, so it is not atomic with the swap itself.
		/// </summary>
		void reloadConfiguration(ConfigurationProvider configProvider);
	}
}
