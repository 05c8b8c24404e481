using com.obrotro.wing.types;
using System.Globalization;

namespace com.obrotro.wing {
	/// Represents the individual access preferences that a user has selected
	/// via the WI user interface.  Also included are global default preferences
	/// set by the administrator in the configuration file.
	/// Access thtough wing.context
	public interface AccessPrefs{
		/// <summary>
		/// Preferences with nullable values fall back to the administrator defaults.
		/// </summary>
		ClearTypeRemoting AllowClearTypeRemoting{get;set;}

		AppDisplaySize AppDisplaySize{get;set;}

		BandwidthProfile BandwidthProfile{get;set;}

		ColorDepth ColorDepth{get;set;}

		AudioQuality AudioQuality{get;set;}

		KeyPassthroughOption KeyPassthroughOption{get;set;}

		bool?PrinterEnabled{get;set;}

		bool?SpecialFolderRedirectionEnabled{get;set;}

		bool?COMPortEnabled{get;set;}

		bool?VirtualCOMPortEnabled{get;set;}

		bool?SmartCardAuth{get;set;}

		bool?PassthroughAuth{get;set;}

		/// SPPI should only be set as true or null.  False will disable SSPI
		bool?SSPIAuth{get;set;}

		CultureInfo PrefLocale{get;set;}

	}
}
