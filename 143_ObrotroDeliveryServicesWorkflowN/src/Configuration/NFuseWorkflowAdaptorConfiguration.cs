/*
 * Copies the name and priority from a configuration element into a read-only holder, rejecting a
 * null element at construction so both values always come from the element.
 */
using System;

namespace Obrotro.DeliveryServices.Workflow.NFuse.Configuration
{
    public class NFuseWorkflowAdaptorConfiguration
    {
        public NFuseWorkflowAdaptorConfiguration(NFuseWorkflowAdaptorElement config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            Name = config.Name;
            Priority = config.Priority;
        }

        public string Name { get; private set; }

        public int Priority { get; private set; }
    }
}
