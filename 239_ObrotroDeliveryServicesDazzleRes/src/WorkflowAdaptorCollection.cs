/*
 * List of workflow adaptors filled once, at construction, from any sequence; a null sequence makes
 * AddRange throw.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    public class WorkflowAdaptorCollection : List<IWorkflowAdaptor>, IWorkflowAdaptorCollection
    {
        public WorkflowAdaptorCollection(IEnumerable<IWorkflowAdaptor> adaptors)
        {
            AddRange(adaptors);
        }
    }
}
