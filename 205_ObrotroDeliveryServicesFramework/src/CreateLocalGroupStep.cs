namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Creates a local group; a group that already exists is kept as it is. There is no rollback,
    /// like <see cref="RemoveLocalGroupStep"/>.
    /// </summary>
    public class CreateLocalGroupStep : DeploymentStep
    {
        protected string groupName;

        protected string description;

        public CreateLocalGroupStep(string name, string groupDescription)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.groupName = name;
            this.description = groupDescription;
        }

        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("CreateLocalGroupStep:Execute starts");
            if (!LocalGroupManager.CreateGroup(this.groupName, this.description, true))
            {
                throw new InvalidOperationException(string.Format("The local group {0} could not be created.", this.groupName));
            }

            Trace.WriteLine("CreateLocalGroupStep:Execute ends");
        }
    }
}
