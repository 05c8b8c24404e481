/*
 * Grants an account access to an HTTP URL prefix through HttpUtils and remembers whether this
 * instance made that grant, so that RollBack removes only access it added itself.
 */
using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Http;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Http
{
    public class AddUrlPrefixAccessStep : DeploymentStep
    {
        protected string UrlPrefix;
        protected string Account;
        /// <summary>
        /// Set to true only after AddAccessToUrlPrefix returns; if that call throws, the flag stays
        /// false and RollBack leaves the prefix untouched.
        /// </summary>
        protected bool AddedHere;

        public AddUrlPrefixAccessStep(string urlPrefix, string account)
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
            AddedHere = false;
        }

        public override void Execute(System.Collections.Generic.IDictionary<string, object> notUsed)
        {
            Trace.WriteLine("AddUrlPrefixAccessStep:Execute starts");

            Trace.WriteLine(string.Format("Attempt to grant access to {0} to {1}", UrlPrefix, Account));

            HttpUtils.AddAccessToUrlPrefix(UrlPrefix, Account);
            AddedHere = true;

            Trace.WriteLine("AddUrlPrefixAccessStep:Execute ends");
        }

        public override void RollBack()
        {
            Trace.WriteLine("AddUrlPrefixAccessStep:Rollback...");
            // An instance whose Execute never ran, or failed, logs and skips removal, so access
            // granted elsewhere is not revoked.
            if (AddedHere)
            {
                HttpUtils.RemoveAccessToUrlPrefix(UrlPrefix, Account);
            }
            else
            {
                Trace.WriteLine(string.Format("Account: {0} was not granted access to Url Prefix: {1} in this step. Do nothing...", Account, UrlPrefix));
            }
            Trace.WriteLine("...AddUrlPrefixAccessStep:Rollback ends");
        }
    }
}
