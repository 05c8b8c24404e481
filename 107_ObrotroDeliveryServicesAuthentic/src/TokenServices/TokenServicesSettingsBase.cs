namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices
{
    /// <summary>
    /// The token service the authentication service issues tokens through.
    /// </summary>
    public class TokenServicesSettingsBase : ITokenServicesSettings
    {
        public string TokenServiceId { get; set; }
    }
}
