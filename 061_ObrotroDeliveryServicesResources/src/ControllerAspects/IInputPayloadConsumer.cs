namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    /// <summary>
    /// Allows typed assignment for classes instances consuming Payload.
    /// 
    /// </summary>
    public interface IInputPayloadConsumer
    {
        /// <summary>
        /// Untyped payload; consumers must cast it to the type they expect.
        /// </summary>
        object Payload { get; set; }
    }
}
