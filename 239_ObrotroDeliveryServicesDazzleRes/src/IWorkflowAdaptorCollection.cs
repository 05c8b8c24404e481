using System.Collections.Generic;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    /// <summary>
    /// A set of adaptors registered as one component; callers flatten every registered set.
    /// </summary>
    public interface IWorkflowAdaptorCollection : IEnumerable<IWorkflowAdaptor>
    {
    }
}
