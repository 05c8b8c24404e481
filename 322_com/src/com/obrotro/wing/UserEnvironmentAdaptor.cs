namespace com.obrotro.wing {
	using System.Collections.Concurrent;

	/// Represents access to the environment a wing.core.Provider is running as part of.
	/// Allows capabilities such as generating URLs, reading static data from the filesystem, listing resources contained in the system.
	/// This object is valid for the whole session.
	/// This object will be safe to share across provider threads (s ong as there is no state returned in getRequestState()).
	/// access via getuserEnvironment on the wing.core.context
	public interface UserEnvironmentAdaptor {

		/// This will be the wing.Context object that is available during the current operation. See AbstractProvider.findResource() for
		/// cache behaviour.
		/// @since 3.7.0
		/// @returns a hashmap with state for the current request lifetime
		ConcurrentDictionary<string, object> getSessionCache();

		/// Sometimes one source needs to be able to pass around some information to another object contained within
		/// an aggregator - this state will be available for the duration of the current session.
		/// Examples of a use for this cache are the STATicket and ControlInfoCache that the WebPN source sets for use by the mobile and web controllers.
		///
		/// No state returned in this object hashmap may be implement java.io.Closeable as it is liable to be destroyed
		ConcurrentDictionary<string, object> getSessionState();

		/// Sometimes one source needs to be able to pass around some information to another object contained within
		/// an aggregator - this state will be available for the duration of the client-session.
		///
		/// The client session is localized to a specfic client-id that should be passed in from the front-end controllers.
		///
		/// No state returned in this object hashmap may be implement java.io.Closeable as it is liable to be destroyed
		// @returns a hashmap on the session that is unique to this client identifer
		ConcurrentDictionary<string, object> getClientSessionState();

		/// Returns a HashMap for reading/setting user duration state.
		/// Do not log anything contained in this object.
		/// No state returned in this object hashmap may be implement java.io.Closeable as it is liable to be destroyed
		ConcurrentDictionary<string, object> getUserState();

		/// Returns a HashMap for reading/setting device duration state.
		/// Do not log anything contained in this object, don't even log this object.
		/// No state returned in this object hashmap may be implement java.io.Closeable as it is liable to be destroyed
		ConcurrentDictionary<string, object> getDeviceState();

		/// Manually commits/delivers any information that has been set in the state maps to the site state.
		void CommitState();

		/// Used to check if commitment has occured.
		bool IsCommitted();

		/// Destroy all the backing state of the commited state of this.
		/// Only destroys non-commited state - commited state is owned by the store front platform.
		/// May run out of its own thread for state destruction to be efficient
		void Destroy();

		/// <summary>
		/// Gives an independent copy of the adaptor.
		/// </summary>
		UserEnvironmentAdaptor Copy();
	}
}
