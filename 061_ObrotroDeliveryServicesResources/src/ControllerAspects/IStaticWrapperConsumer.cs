using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    /// <summary>
    /// Allows typed assignment for classes instances consuming Static Wrapper (WING)
    /// 
    /// </summary>
    public interface IStaticWrapperConsumer
    {
        /// <summary>
        /// Lets the static wrapper be assigned to any implementing controller through this
        /// interface.
        /// </summary>
        IStaticWrapper StaticWrapper { get; set; }

    }
}
