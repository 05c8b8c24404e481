/*
 * Broker role values: None, DDC, Connector or Unknown, numbered 0 to 3.
 */
namespace ScoutUtil.Utils.Common
{
    public enum BrokerServiceType
    {
        None,
        DDC,
        Connector,
        Unknown
    }
}
