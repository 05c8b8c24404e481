using System.Collections.Generic;
using com.obrotro.wing;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    ///     Interface to be implemented by sources for resource launch.
    /// </summary>
    ///
    public interface MPSLaunch : Behavior
    {
        /// <summary>
        /// Called during an MPS session launch.
        /// </summary>
        /// 
        /// <param name="launchParams"> Contains key: Constants.Session.USE_ALTERNATE WantAlternate(default is false) AND key: MPSLaunchConst.ADDRESS_TYPE undefined(default is IPv4)
        /// </param> 
        /// <param name="env"> The Context representing the calling context. </param>
        /// <param name="appLaunchParams"> if the resource is an app under a desktop, the environment variables to be sent from the MPS
        /// environment to MPS session environment.
        /// </param> 
        /// <returns> a CommonAppLaunchInfo </returns>
        CommonAppLaunchInfo Launch(Dictionary<object, object> launchParams, Context env, AppLaunchParams appLaunchParams);
    }
}
