/*
 * Abstract base for replicated-folder cmdlets; it adds only a noun constant to DSCmdletBase.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;

    public abstract class DSReplicatedFolderBase : DSCmdletBase
    {
        protected const string ReplicatedFolderNoun = "DSReplicatedFolder";

    }
}
