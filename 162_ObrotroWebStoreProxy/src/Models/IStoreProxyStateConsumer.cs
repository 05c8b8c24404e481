namespace Obrotro.Web.StoreProxy.Models
{
    
    /// <summary>
    /// Classes implementing this interface have a dependency on Store Proxy State
    /// </summary>
    public interface IStoreProxyStateConsumer
    {
        /// <summary>
        /// Settable so the shared state can be assigned after construction.
        /// </summary>
        StoreProxyState StoreProxyState { get; set; }
    }
}
