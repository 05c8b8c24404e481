namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public enum UpdaterType
    {
        None = 0,
        /// <summary>
        /// Implicitly numbered 1, and Obrotro 2, following None's explicit zero.
        /// </summary>
        MerchandisingServer,
        Obrotro
    }
}
