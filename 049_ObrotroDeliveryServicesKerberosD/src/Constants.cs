/*
 * Holds the performance counter category name shared by the counter and its installer.
 */
namespace Obrotro.DeliveryServices.Kerberos.Delegated.Server.Counters
{
    public static class Constants
    {
        public const string Category = "Obrotro Delegated Kerberos Authentication";
    }
}
