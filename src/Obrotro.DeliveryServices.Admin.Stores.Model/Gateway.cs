// The admin store model's Gateway: a gateway handed to the script module's Update-DSStoreGateways;
// nothing here reads its members.
namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public class Gateway
    {
    }
}
