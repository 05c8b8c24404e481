using com.obrotro.wing.types;

namespace com.obrotro.wing.webpn {
	/// Holds information on a discrete Desktop on a farm
	public interface DesktopInfo : ApplicationInfo {

		bool CanPowerOff {
			get;
		}

		/// <summary>
		/// How the desktop is assigned to users.
		/// </summary>
		DesktopAssignmentType AssignmentType{get;}

		string HostName{get;}
	}
}
