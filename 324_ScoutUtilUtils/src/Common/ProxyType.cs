/*
 * Proxy modes numbered 0 to 2: off, defaultProxy and customProxy.
 */
namespace ScoutUtil.Utils.Common
{
    public enum ProxyType
    {
        off,
        defaultProxy,
        customProxy
    }
}
