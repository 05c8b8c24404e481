/*
 * Adds to published item info the internal app name, display, color and audio settings, encryption
 * and SSL, client cookies, file and client types, and whether it is a desktop.
 */
using System.Collections.Generic;

using com.obrotro.wing.types;

namespace com.obrotro.wing.webpn {

	public interface ApplicationInfo: PublishedItemInfo {

		string InternalAppName {
			get;
		}
		
		ColorDepth ColorDepth {
			get;
		}
		AppDisplaySize DisplaySize {
			get;
		}
		AudioQuality AudioQuality {
			get;
		}
		EncryptionLevel EncryptionLevel {
			get;
		}
		bool SSLEnabled {
			get;
		}
		List<ClientCookie> ClientCookies {
			get;
		}
		List<FileType> FileTypes {
			get;
		}
		List<ClientType> ClientTypes {
			get;
		}
		bool AppIsDesktop {
			get;
		}

	}
}
