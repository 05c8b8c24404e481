/*
 * Runs the summary command with no parameters and turns each returned object into an
 * AuthenticationSiteSummary through CreateSummary from the base class. The results are collected
 * in a list that the Summaries property exposes directly. An empty result set leaves the list as
 * it was, and calling SetResult again adds to the list rather than replacing it.
 */
using System.Collections.Generic;

using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands.Legacy
{
    [Localizable(false)]
    public class GetAuthServicesSummaryCommand : AuthenticationServiceSummaryCommandBase
    {
        public override string CommandText
        {
            get { return "Get-DSAuthenticationServicesSummary"; }
        }

        public List<AuthenticationSiteSummary> Summaries
        {
            get { return authSummaries; }
        }

        public override void SetResult(System.Collections.ObjectModel.Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                return;
            }

            foreach (var result in results)
            {
                Summaries.Add(CreateSummary(result));
            }
        }

        /// <summary>
        /// Created once per command instance and never cleared, so it holds every summary added by
        /// every SetResult call.
        /// </summary>
        private readonly List<AuthenticationSiteSummary> authSummaries = new List<AuthenticationSiteSummary>();
    }
}
