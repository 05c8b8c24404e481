// The admin utilities' IIS business logic: the IIS sites (through the IIS command of the utilities module) and
// whether a service may go to a path of a site.
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell
{
    public class IISBL : IiisBL
    {
        private readonly ICommandRunnerFactory factory;

        public IISBL(ICommandRunnerFactory commandRunnerFactory)
        {
            factory = commandRunnerFactory;
        }

        public IList<IISSite> GetWebSites()
        {
            var command = new GetWebsitesCommand();
            factory.Create().RunCommand(command);
            return command.WebSites;
        }

        /// <summary>A service may go to a site's path that no application of that site holds yet.</summary>
        public bool GetCanInstallServiceToSite(IISSiteDetails siteDetails)
        {
            var path = "/" + (siteDetails.VirtualPath ?? string.Empty).Trim('/');
            return !GetWebSites().Where(site => site.Id == siteDetails.Id)
                .SelectMany(site => site.Applications)
                .Any(application => string.Equals("/" + (application.VirtualPath ?? string.Empty).Trim('/'), path, StringComparison.OrdinalIgnoreCase));
        }
    }
}
