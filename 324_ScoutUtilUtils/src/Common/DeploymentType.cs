/*
 * Deployment kinds with explicit numbers: Unknown 0, OnPrem 1, HybridCloud 2.
 */
namespace ScoutUtil.Utils.Common
{
    public enum DeploymentType
    {
        Unknown = 0,
        OnPrem =1 ,
        HybridCloud = 2
    }
}
