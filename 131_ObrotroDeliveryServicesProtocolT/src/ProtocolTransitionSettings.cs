namespace Obrotro.DeliveryServices.ProtocolTransition.Configuration
{
    /// <summary>
    /// Settings for Protocol Transition
    /// </summary>
    
    public class ProtocolTransitionSettings
    {
        /// <summary>
        /// Domain Hint for Protocol Transition
        /// </summary>
        public string DomainHint { get; set; }
    }


}
