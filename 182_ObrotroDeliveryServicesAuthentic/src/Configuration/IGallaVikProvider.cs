namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions
{
    /// <summary>
    /// The gateway provider a web service consumer exposes (registered by the default startup module, 014).
    /// </summary>
    public interface IGallaVikProvider
    {
    }
}
