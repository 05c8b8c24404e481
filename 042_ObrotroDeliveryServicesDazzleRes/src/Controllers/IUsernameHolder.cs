namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

    /// <summary>
    /// Interface that marks controllers that keep their username in a bag
    /// </summary>
    public interface IUsernameHolder
    {
        /// <summary>
        /// Gets or sets the username
        /// </summary>
        UserData Username { get; set; }
    }
}
