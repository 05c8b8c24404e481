/*
 * Adds desktop and start-menu placement, remote access, sequence number and server type to
 * resource info.
 */
namespace com.obrotro.wing.webpn {

	public interface PublishedItemInfo : ResourceInfo {
		bool ShowOnDesktop {
			get;
		}
		bool ShowOnStartMenu {
			get;
		}
		string StartMenuRoot {
			get;
		}
		string StartMenuPath {
			get;
		}
		bool RemoteAccessEnabled {
			get;
		}
		int SequenceNumber {
			get;
		}
		string ServerType {
			get;
		}
	}
}
