// The suite's token request consumer: a controller that RequestTokenConsumerAttribute hands the
// posted token request.
namespace Obrotro.DeliveryServices.Security.Messages.Attributes
{
    public interface IRequestTokenConsumer
    {
        RequestToken RequestToken { get; set; }
    }
}
