/*
 * Outcomes reported when an assembly is uninstalled from the cache; Unknown is 0, and the rest
 * count up from 1.
 */
namespace Obrotro.DeliveryServices.Framework.Install
{
    public enum AssemblyCacheUninstallDisposition : int
    {
        Unknown = 0,

        Uninstalled,
        StillInUse,
        AlreadyUninstalled,
        DeletePending,
        HasInstallReference,
        ReferenceNotFound
    }
}
