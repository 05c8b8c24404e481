namespace com.obrotro.wing.webpn {
	/// Holds information on a discrete Document on a farm
	public interface DocumentInfo : PublishedItemInfo {

		/// <summary>
		/// A document always has a launching app in LaunchingAppInfo.
		/// </summary>
		string DocumentURL {
			get;
		}
		string InternalDocName {
			get;
		}
		ApplicationInfo LaunchingAppInfo {
			get;
		}
	}
}
