/*
 * Runs Get-DSStoreExternalEndpoint for a store service and turns each returned object into an
 * Endpoint. Objects lacking an Id or a Url are dropped. Each extraction stores the remaining ones
 * in Endpoints as a new list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class GetExternalEndpointsCommand : PowerShellCommandWithResultsBase
    {
        #region Constructors

        public GetExternalEndpointsCommand(IISSiteDetails iisSiteDetails)
        {
            CommandText = "Get-DSStoreExternalEndpoint";
            Parameters.Add("StoreServiceSiteId", iisSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", iisSiteDetails.VirtualPath);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Null until results have been extracted.
        /// </summary>
        public List<Endpoint> Endpoints { get; private set; }
        #endregion

        #region Base class methods
        protected override void ExtractResults(Collection<PSObject> psEndpoints)
        {
            // ConvertToEndpoint returns null for unusable objects and WhereNotNull removes them.
            // For example, three results where one has no Url give a list of two.
            Endpoints = psEndpoints.Select(ConvertToEndpoint).WhereNotNull().ToList();
        }

        private static Endpoint ConvertToEndpoint(PSObject psEndpoint)
        {
            var id = psEndpoint.GetStringValue("Id");
            var url = psEndpoint.GetStringValue("Url");
            // A missing Capabilities value becomes an empty array, so an Endpoint built here never
            // has null Capabilities.
            var capabilities = psEndpoint.GetValue<string[]>("Capabilities") ?? new string[0];
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(url))
            {
                return null;
            }
            return new Endpoint { Id = id, Url = url, Capabilities = capabilities.ToList() };
        }
        #endregion


    }
}
