namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Deployment step that removes a user from a local group, with a rollback that re-adds the
    /// user only when RemovedHere is set.
    /// </summary>
    public class RemoveBuiltinUserfromLocalGroupStep : DeploymentStep
    {
        /// <summary>
        /// The group name
        /// </summary>
        protected string GroupName;

        /// <summary>
        /// The user to remove from the group.
        /// </summary>
        protected string UserName;

        /// <summary>
        /// Whether or not we removed the user to the group
        /// </summary>
        protected bool RemovedHere;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveBuiltinUserfromLocalGroupStep"/> class.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="group">The group.</param>
        /// <exception cref="ArgumentNullException">user - NULL user.
        /// or
        /// group - NULL group.
        /// </exception>
        public RemoveBuiltinUserfromLocalGroupStep(string user, string group)
        {
            // Null and empty both raise ArgumentNullException.
            if (string.IsNullOrEmpty(user))
            {
                throw new ArgumentNullException("user");
            }

            if (string.IsNullOrEmpty(group))
            {
                throw new ArgumentNullException("group");
            }

            this.GroupName = group;
            this.UserName = user;
            this.RemovedHere = false;
        }

        /// <summary>
        /// Executes the work of this step with access to a heterogenous collection of data.
        /// </summary>
        /// <param name="notUsed">The property bag.  Unused in this step.</param>
        public override void Execute(IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("AddBuiltinUsertoLocalGroupStep:Execute starts");
            // The final argument is passed through unchanged, matching the AddMember call used in
            // rollback.
            LocalGroupManager.RemoveMember(this.UserName, this.GroupName, true);
            Trace.WriteLine("AddBuiltinUsertoLocalGroupStep:Execute ends");
        }

        /// <summary>
        /// Try to rollback the work of the step.  Useful if an error occurs after it has been carried out.
        /// </summary>
        public override void RollBack()
        {
            Trace.WriteLine("RemoveBuiltinUserfromLocalGroupStep:Rollback...");
            // Rollback re-adds only a membership this step recorded as removed, so it never adds a
            // user who was not a member beforehand.
            if (this.RemovedHere)
            {
                LocalGroupManager.AddMember(this.UserName, this.GroupName, true);
            }
            else
            {
                Trace.WriteLine(string.Format("RemoveBuiltinUserfromLocalGroupStep: User: {0} was not removed from group {1} here, do nothing", this.UserName, this.GroupName));
            }

            Trace.WriteLine("...RemoveBuiltinUserfromLocalGroupStep:Rollback ends");
        }
    }
}
