/*
 * Holds the server-type names as static read-only strings, including an "all" value. Instances
 * carry no state, so callers use the fields directly.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public class ServerTypes
    {
        public ServerTypes() { }

        public static readonly string Win32 = "win32";

        public static readonly string Videoframe = "videoframe";

        public static readonly string X = "x";

        public static readonly string Java = "java";

        public static readonly string Viewsoft = "viewsoft";

        public static readonly string All = "all";
    }
}
