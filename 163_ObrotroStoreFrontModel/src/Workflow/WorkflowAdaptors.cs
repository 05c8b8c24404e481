using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System.Collections.ObjectModel;
using System;

namespace Obrotro.StoreFront.Model.Workflow
{
    /// <summary>
    /// Holds only a name; cloning it copies that name.
    /// </summary>
    public class NFuseWorkflowAdaptor : IConfigObject
    {
        public String Name { get; set; }

        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public NFuseWorkflowAdaptor Clone()
        {
            return new NFuseWorkflowAdaptor()
            {
                Name = this.Name
            };
        }
    }

    /// <remarks>You may make updates to this class, however any changes will be overwritten whenever the class is generated from the config definition file.</remarks>
    public class NFuseWorkflowAdaptors : Collection<NFuseWorkflowAdaptor>, IConfigObject
    {
        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public NFuseWorkflowAdaptors Clone()
        {
            NFuseWorkflowAdaptors copy = new NFuseWorkflowAdaptors();

            // Each item is cloned, so the copy's items are separate objects from the original's.
            copy.AddRange ( Items.Select( itm => itm.Clone() ) );

            return copy;
        }
    }
    
    /// <summary>
    /// WorkflowAdaptors model class
    /// This is auto generated from the respective config file defintion 'WorkflowAdaptors.Config.xml'
    /// 
    /// This config is used and populated by StoreFront Web Extension. 
    /// 
    /// </summary>
    public class WorkflowAdaptors : IConfigObject
    {
        public NFuseWorkflowAdaptors NFuseWorkflowAdaptors { get; set; }

        /// <summary>
        /// Initialise an instance of the WorkflowAdaptors class.
        /// 
        /// This initialization method will create a
        /// object which is populated by StoreFront Web Extension.         
        /// </summary>
        public WorkflowAdaptors()
        {
            // Always starts with an empty list, so the property is never null after construction.
            NFuseWorkflowAdaptors = new NFuseWorkflowAdaptors();
        }


        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public WorkflowAdaptors Clone()
        {
            return new WorkflowAdaptors()
            {
                NFuseWorkflowAdaptors = this.NFuseWorkflowAdaptors.Clone(),
            };
        }
    }    
}
