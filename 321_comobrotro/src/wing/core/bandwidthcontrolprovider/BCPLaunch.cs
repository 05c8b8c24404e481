using com.obrotro.wing;
using com.obrotro.wing.types;
using com.obrotro.wing.core.mpssource;
using System;
using System.Collections.Generic;

namespace com.obrotro.wing.core.bandwidthcontrolprovider
{
    /// <summary>
    /// Class that does the actual work towards making the provider. launch bandwidth
    /// sensitive
    /// </summary>
    public class BCPLaunch : MPSLaunch
    {
        /// <summary>
        /// Initiates a new instance of the BCPLaunch class
        /// </summary>
        /// <param name="m">MPSlaunch to work with</param>
        public BCPLaunch(MPSLaunch m)
        {
            if (m == null)
            {
                throw new ArgumentException("BCPLaunch: constructor cannot have null argument");
            }
            mpslaunch = m;
        }

        /// <summary>
        /// Launches an application with bandwidth control
        /// </summary>
        /// <param name="parameters">Setting of the application</param>
        /// <param name="env">Context to access settings</param>
        /// <param name="appLaunchParams">Launch Client type etc</param>
        /// <returns>An application launch object</returns>
        public CommonAppLaunchInfo Launch(Dictionary<object, object> parameters, Context env, AppLaunchParams appLaunchParams)
        {
            if (env == null)
            {
                throw new ArgumentException("BCPLaunch: cannot launch with null context");
            }

            // normally, this is the only path we expect to take..
            if (appLaunchParams.LaunchClientType.AppAccessMethod == AppAccessMethod.REMOTE)
            {
                // The bandwidth settings are written into the launch override before the wrapped
                // launch runs, so that launch sees them.
                modifyRemoteAppLaunchInfo(appLaunchParams.LaunchOverride, env.AccessPrefs.BandwidthProfile);
            }

            CommonAppLaunchInfo l = mpslaunch.Launch(parameters, env, appLaunchParams);

            return l;
        }

        // Helps apply bandwidth control settings
        private static void modifyRemoteAppLaunchInfo(LaunchOverride launchOverride, BandwidthProfile bp)
        {
            // The profile is always copied, even when null; with a null profile nothing else is
            // changed.
            launchOverride.BandwidthProfile = bp;

            if (bp == null)
                return;

            // HIGH gives high audio and true colour; every other profile turns audio off and uses
            // high colour.
            if (bp == BandwidthProfile.HIGH)
            {
                launchOverride.AudioQuality = AudioQuality.HIGH;
                launchOverride.ColorDepth = ColorDepth.COLOR_TRUE;
            }
            else
            {
                launchOverride.AudioQuality = AudioQuality.OFF;
                launchOverride.ColorDepth = ColorDepth.COLOR_HIGH;
            }

            // Client printers are only mapped and spooled for HIGH and MEDIUM_HIGH.
            bool autoCreateEnabled = bp == BandwidthProfile.HIGH || bp == BandwidthProfile.MEDIUM_HIGH;
            launchOverride.ClientPrinterSpooling = autoCreateEnabled;
            launchOverride.ClientPrinterPortMapping = autoCreateEnabled;
        }

        private readonly MPSLaunch mpslaunch;
    }

}
