namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    /// <summary>
    /// Type of a HDX gateway item
    /// </summary>
    public enum HDXGatewayItemType
    {
        /// <summary>
        /// Item stands for a gateway
        /// </summary>
        Gateway,

        /// <summary>
        /// Item stands no selection
        /// </summary>
        NotSet,

        /// <summary>
        /// Item stands for no gateway
        /// </summary>
        NoGateway,

        /// <summary>
        /// To create a new gateway
        /// </summary>
        NewGateway,
    }
}
