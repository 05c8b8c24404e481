using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;
using System;
using System.Collections.Generic;

namespace com.obrotro.wing.core.applyaccessprefs
{
	/// <summary>
	/// Wrapper around Launcher which applies AccessPrefs
	/// </summary>
	public class AAPLaunch : MPSLaunch
	{
		private readonly MPSLaunch wrappedLaunch;

		/// <summary>
		/// Creates a new AAPLaunch that wraps around a given launcher
		/// </summary>
		/// <param name="launch">The launcher to wrap around</param>
		public AAPLaunch(MPSLaunch launch)
		{
			if (launch == null)
			{
				throw new ArgumentException("AAPLaunch: constructor cannot have null argument");
			}
			wrappedLaunch = launch;
		}

		/// <summary>
		/// Launches an applciation with AccessPrefs
		/// </summary>
		/// <param name="parameters">Parameters of the launch</param>
		/// <param name="env">Context of the user to use</param>
		/// <param name="appLaunchParams">Client type to use ( Web vs. Remote)</param>
		/// <returns>The launch object</returns>
		public CommonAppLaunchInfo Launch(Dictionary<object, object> parameters, Context env, AppLaunchParams appLaunchParams)
		{
			if (env == null)
			{
				throw new ArgumentException("AAPLaunch: attempting to launch with null user context");
			}

			// Preferences are applied to the override before the wrapped launch so that it uses
			// them.
			if (appLaunchParams.LaunchClientType.AppAccessMethod == AppAccessMethod.REMOTE)
			{
				// apply the AP to this launch
				modifyRemoteAppLaunchInfo(appLaunchParams.LaunchOverride, env.AccessPrefs);
			}

			CommonAppLaunchInfo launchInfo = wrappedLaunch.Launch(parameters, env, appLaunchParams);

			return launchInfo;
		}

		// Helps to apply MPS settings for launch
		private static void modifyRemoteAppLaunchInfo(LaunchOverride launchOverride, AccessPrefs ap)
		{
			// Only preferences that are set override the launch; null values keep what is already
			// there.
			if (ap.AllowClearTypeRemoting != null)
			{
				launchOverride.AllowFontSmoothing = ap.AllowClearTypeRemoting;
			}

			if (ap.AppDisplaySize != null)
			{
				launchOverride.DisplaySize = ap.AppDisplaySize;
			}

			if (ap.AudioQuality != null)
			{
				launchOverride.AudioQuality = ap.AudioQuality;
			}

			if (ap.ColorDepth != null)
			{
				launchOverride.ColorDepth = ap.ColorDepth;
			}

			if (ap.PrinterEnabled != null)
			{
				launchOverride.ClientPrinterPortMapping = ap.PrinterEnabled;

				// by default, COR7 client spools all print jobs.  However ...
				// "To Print with no spooling, both EnableAutoCreatePrinters and EnableSpooling must be expressly set to False in <item>-icaclient.adm.
				// Client printer port mapping must be enabled; it is enabled by default. See also EnableClientPrinterPortMapping."
				launchOverride.ClientPrinterSpooling = ap.PrinterEnabled;

			}

			if (ap.SpecialFolderRedirectionEnabled != null)
			{
				launchOverride.SpecialFolderRedirectionEnabled = ap.SpecialFolderRedirectionEnabled;
			}

			if (ap.COMPortEnabled != null)
			{
				launchOverride.COMPortMappingEnabled = ap.COMPortEnabled;
			}
			if (ap.VirtualCOMPortEnabled != null)
			{
				launchOverride.VirtualCOMPortEnabled = ap.VirtualCOMPortEnabled;
			}
			if (ap.KeyPassthroughOption != null)
			{
				launchOverride.KeyPassthroughOption = ap.KeyPassthroughOption;
			}
			if (ap.SmartCardAuth != null)
			{
				// The three authentication flags are cast to bool, so they must be nullable
				// booleans.
				launchOverride.UseSmartCardAuth = (bool)ap.SmartCardAuth;
			}
			if (ap.PassthroughAuth != null)
			{
				launchOverride.UsePassthroughAuth = (bool)ap.PassthroughAuth;
			}
			if (ap.SSPIAuth != null)
			{
				launchOverride.UseSSPIAuth = (bool)ap.SSPIAuth;
			}
			if (ap.PrefLocale != null)
			{
				launchOverride.Locale = ap.PrefLocale;
			}
		}

	}
}
