namespace Obrotro.DeliveryServices.Security.ObneZo.Configuration.Settings
{
    /// <summary>
    /// A session manager token issuer: the thumbprint of its signing certificate, its name and,
    /// for a cloud tenant, the tenant id.
    /// </summary>
    public class TrustedIssuerSettings
    {
        public string Name { get; set; }

        public string Thumbprint { get; set; }

        public string TenantId { get; set; }
    }
}
