using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    /// <summary>
    /// Allows typed assignment for classes instances having Gateway State.
    /// </summary>
    public interface IGatewayStateHolder
    {
        /// <summary>
        /// Lets a caller assign gateway state to a controller without knowing its concrete type.
        /// </summary>
        GatewayState GatewayState { get; set; }

    }
}
