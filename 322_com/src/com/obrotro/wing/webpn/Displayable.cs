namespace com.obrotro.wing.webpn {

	/// Describes info shared by classes which can be displayed in WI.

	public interface Displayable {

		string DisplayPath {
			get;
		}
		/// <summary>
		/// The name shown to users, with DisplayPath giving its folder.
		/// </summary>
		string DisplayName {
			get;
		}
	}
}
