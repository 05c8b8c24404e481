namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Deployment step that adds a user to a local group, with a rollback that removes the user
    /// only when addedHere is set.
    /// </summary>
    public class AddBuiltinUsertoLocalGroupStep : DeploymentStep
    {
        /// <summary>
        /// The group name
        /// </summary>
        protected string groupName;

        /// <summary>
        /// The user to add to the group.
        /// </summary>
        protected string userName;

        /// <summary>
        /// Whether or not we added the user to the group
        /// </summary>
        protected bool addedHere;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddBuiltinUsertoLocalGroupStep"/> class.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="group">The group.</param>
        /// <exception cref="ArgumentNullException">user - NULL user.
        /// or
        /// group - NULL group.
        /// </exception>
        public AddBuiltinUsertoLocalGroupStep(string user, string group)
        {
            // Null and empty both raise ArgumentNullException, so an empty name is rejected before
            // any group call is made.
            if (string.IsNullOrEmpty(user))
            {
                throw new ArgumentNullException("user");
            }

            if (string.IsNullOrEmpty(group))
            {
                throw new ArgumentNullException("group");
            }

            // The names are stored as given. Lookup and matching are left to LocalGroupManager.
            this.groupName = group;
            this.userName = user;
            this.addedHere = false;
        }

        /// <summary>
        /// Executes the work of this step with access to a heterogenous collection of data.
        /// </summary>
        /// <param name="notUsed">The property bag.  Unused in this step.</param>
        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("AddBuiltinUsertoLocalGroupStep:Execute starts");
            // The final argument is passed through unchanged to LocalGroupManager, and the
            // matching rollback call passes the same value.
            LocalGroupManager.AddMember(this.userName, this.groupName, true);
            Trace.WriteLine("AddBuiltinUsertoLocalGroupStep:Execute ends");
        }

        /// <summary>
        /// Try to rollback the work of the step.  Useful if an error occurs after it has been carried out.
        /// </summary>
        public override void RollBack()
        {
            Trace.WriteLine("AddBuiltinUsertoLocalGroupStep:Rollback...");
            // Rollback undoes only a membership this step recorded as its own, so a membership
            // that existed before is left in place.
            if (this.addedHere)
            {
                LocalGroupManager.RemoveMember(this.userName, this.groupName, true);
            }
            else
            {
                Trace.WriteLine(string.Format("AddBuiltinUsertoLocalGroupStep: User: {0} was not added to group {1} here, do nothing", this.userName, this.groupName));
            }

            Trace.WriteLine("...AddBuiltinUsertoLocalGroupStep:Rollback ends");
        }
    }
}
