/*
 * Carries optional user preferences for a remote session. Each setting except the display-size
 * string and the locale is nullable, so a preference nobody set stays null instead of taking the
 * first enum member or false.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public class AccessPrefs
	{
		public bool? AllowClearTypeRemoting { get; set; }
		public string AppDisplaySize { get; set; }
		public BandwidthProfile? BandwidthProfile { get; set; }
		public ColorDepth? ColorDepth { get; set; }
		public AudioQuality? AudioQuality { get; set; }
		public KeyPassthroughOption? KeyPassthroughOption { get; set; }
		public bool? PrinterEnabled { get; set; }
		public bool? SpecialFolderRedirectionEnabled { get; set; }
		public bool? COMPortEnabled { get; set; }
		public bool? VirtualCOMPortEnabled { get; set; }
		public CultureInfo PrefLocale { get; set; }
	}
}
