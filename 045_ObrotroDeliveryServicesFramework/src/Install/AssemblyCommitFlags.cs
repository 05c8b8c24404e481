/*
 * Commit options passed as int flags: Default is 1, Force is 2.
 */
namespace Obrotro.DeliveryServices.Framework.Install
{
    public enum AssemblyCommitFlags : int
    {
        Default = 1,
        Force = 2
    }
}
