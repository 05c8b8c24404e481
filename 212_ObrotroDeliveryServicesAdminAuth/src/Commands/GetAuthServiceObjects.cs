/*
 * Runs Get-STFAuthenticationService and collects the AuthenticationService objects it returns. The
 * parameterless constructor adds no parameters, so the cmdlet runs unfiltered. The other
 * constructor adds SiteId and VirtualPath after rejecting a null or empty path. SetResult appends
 * to AuthenticationServices, so results accumulate if it is called more than once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public class GetAuthServiceObjects : PowerShellCommandBase, IPowerShellCommand
    {
        public GetAuthServiceObjects()
        {
            AuthenticationServices = new List<AuthenticationService>();
        }

        public GetAuthServiceObjects(long siteId, string virtualPath) : this()
        {
            if (string.IsNullOrEmpty(virtualPath))
            {
                // An empty path also raises ArgumentNullException, not ArgumentException.
                throw new ArgumentNullException("virtualPath");
            }
            Parameters.Add("SiteId", siteId);
            Parameters.Add("VirtualPath", virtualPath);
        }

        public string CommandText
        {
            get { return "Get-STFAuthenticationService"; }
        }

        public List<AuthenticationService> AuthenticationServices { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (PowerShellObjectUtils.HasResult(results))
            {
                foreach (PSObject result in results)
                {
                    // Direct cast: a result whose BaseObject is not an AuthenticationService
                    // throws InvalidCastException.
                    AuthenticationServices.Add((AuthenticationService) result.BaseObject);
                }
            }
        }
    }
}
