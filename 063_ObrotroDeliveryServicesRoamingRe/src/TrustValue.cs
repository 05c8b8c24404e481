/*
 * Three-way trust answer; No is zero, so default(TrustValue) is No.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public enum TrustValue
    {
        No = 0,
        Yes = 1,
        Ask = 2,
    }
}
