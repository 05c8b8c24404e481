/*
 * Two token kinds with implicit values 0 and 1, in declared order.
 */
namespace Telemetry.TokenStorage {
    using System.Xml.Serialization;

    public enum ScoutTokenTypeEnum {

        obrotro,

        cloud,
    }
}
