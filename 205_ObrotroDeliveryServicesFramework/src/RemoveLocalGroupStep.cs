namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Deletes a local group. There is no rollback, so the group and its membership are not
    /// restored.
    /// </summary>
    public class RemoveLocalGroupStep : DeploymentStep
    {
        /// <summary>
        /// The group name
        /// </summary>
        protected string groupName;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveLocalGroupStep"/> class.
        /// </summary>
        /// <param name="name">Name of the Group.</param>
        /// <exception cref="ArgumentNullException">Group - Name NULL</exception>
        public RemoveLocalGroupStep(string name)
        {
            // Null and empty both raise ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.groupName = name;
        }

        /// <summary>
        /// Executes the work of this step with access to a heterogenous collection of data.
        /// </summary>
        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("RemoveLocalGroupStep:Execute starts");
            // The final argument is passed through unchanged to LocalGroupManager.
            LocalGroupManager.DeleteGroup(this.groupName, true);
            Trace.WriteLine("RemoveLocalGroupStep:Execute ends");
        }
    }
}
