/*
 * Resource info for a folder, reporting whether it holds a desktop.
 */
namespace com.obrotro.wing.webpn {
	public interface FolderInfo: ResourceInfo {

		bool FolderHasDesktop{get;}

	}
}
