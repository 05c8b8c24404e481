/*
 * Options for creating an assembly name object; 0 is the default.
 */
namespace Obrotro.DeliveryServices.Framework.Install
{
    internal enum CreateAssemblyNameObjectFlags : int
    {
        CANOF_DEFAULT = 0,
        CANOF_PARSE_DISPLAY_NAME = 0x1,
    }
}
