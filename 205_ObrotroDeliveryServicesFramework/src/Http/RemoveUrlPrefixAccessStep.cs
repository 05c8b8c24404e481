/*
 * Revokes an account's access to an HTTP URL prefix through HttpUtils; both values must be
 * non-empty at construction, and the step keeps no record of what was removed.
 */
using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Http;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Http
{
    public class RemoveUrlPrefixAccessStep : DeploymentStep
    {
        protected string UrlPrefix;
        protected string Account;

        public RemoveUrlPrefixAccessStep(string urlPrefix, string account)
        {
            if (String.IsNullOrEmpty(urlPrefix))
            {
                throw new ArgumentNullException("urlPrefix");
            }

            if (String.IsNullOrEmpty(account))
            {
                throw new ArgumentNullException("account");
            }

            UrlPrefix = urlPrefix;
            Account = account;
        }

        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("RemoveUrlPrefixAccessStep:Execute starts");

            Trace.WriteLine(string.Format("Attempt to remove access to {0} for {1}", UrlPrefix, Account));

            // Nothing catches here, so a failure in HttpUtils reaches the caller and the closing
            // trace line is not written.
            HttpUtils.RemoveAccessToUrlPrefix(UrlPrefix, Account);

            Trace.WriteLine("RemoveUrlPrefixAccessStep:Execute ends");
        }

        public override void RollBack()
        {
            // No state about the removed grant is kept, so rollback cannot restore access and only
            // logs.
            Trace.WriteLine("RemoveUrlPrefixAccessStep:Rollback...Nothing to do here");
        }
    }
}
