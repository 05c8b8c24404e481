using com.obrotro.authentication.tokens;
using com.obrotro.wing.types;

namespace com.obrotro.wing.webpn {
	/// Holds information on a discrete Session on a farm
	public interface SessionInfo: ResourceInfo {

		ApplicationInfo InitialAppInfo {
			get;
		}
		string InternalAppName {
			get;
		}
		/// <summary>
		/// HostIdType gives the form of HostId.
		/// </summary>
		string HostId {
			get;
		}

		string HostIdType {
			get;
		}

		/// <summary>
		/// The session id on the host server.
		/// </summary>
		string SessionId {
			get;
		}

		string ServerType {
			get;
		}

	}
}
