using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Provides interface to generate session launches and append them to a resource
    /// </summary>
    public interface ISessionLaunchGenerator
    {
        /// <summary>
        /// Add session referral URL to a resource
        /// </summary>
        /// <param name="session">A resource</param>
        /// <returns>True if session referral URL is added, false otherwise</returns>
        bool AddSessionLaunchBehaviour(Resource session);
    }
}
