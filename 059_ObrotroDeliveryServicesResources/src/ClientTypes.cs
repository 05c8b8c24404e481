/*
 * Exposes the string forms of three ClientType enum values, plus the literal "Basic", as static
 * fields for comparing client-type names.
 */
using com.obrotro.wing.types;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public static class ClientTypes
    {
        public static readonly string Ica30 = ClientType.ICA_30.ToString();
        public static readonly string Rade = ClientType.RADE.ToString();
        public static readonly string Rdp = ClientType.RDP.ToString();
        public static readonly string Basic = "Basic";
    }
}
