using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    /// <summary>
    /// Allows typed assignment for classes instances consuming Request Wrapper
    /// 
    /// </summary>
    public interface IRequestWrapperConsumer
    {
        /// <summary>
        /// Lets the request wrapper be assigned to any implementing controller through this
        /// interface alone.
        /// </summary>
        IRequestWrapper RequestWrapper { get; set; }

    }
}
