/*
 * Holds the performance counter category name shared by the counter and its installer.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Counters 
{
    public static class Constants 
    {
        public const string Category = "Obrotro Delegated Directory Claim Factory";
    }
}
