namespace Obrotro.DeliveryServices.ResourcesCommon.Models.MachinePowerOff
{
    /// <summary>
    /// The settings for machine power being turning off.
    /// </summary>
    public class MachinePowerOffSettings
    {
        /// <summary>
        /// Gets or sets the client name.
        /// </summary>
        public string ClientName { get; set; }

        /// <summary>
        /// Gets or sets the client address.
        /// </summary>
        public string ClientAddress { get; set; }
    }
}
