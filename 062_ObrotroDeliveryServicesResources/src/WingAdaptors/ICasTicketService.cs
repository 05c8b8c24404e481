namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Provides methods to retrieve CAS ticket credentials for the specified device identifier
    /// </summary>
    public interface ICasTicketService
    {
        /// <summary>
        /// Gets a CAS ticket response for the specified device
        /// </summary>
        /// <param name="deviceId">The device identifier</param>
        /// <returns>A CAS response</returns>
        CasTicketResponse GetCasTicketResponse(string deviceId);
    }
}
