/*
 * Loads and updates explicit-authentication settings by running PowerShell commands, and caches
 * the last loaded model in DataModel. Each operation gets a new runner from the factory and runs
 * one command. Loading stores the command's model in DataModel, and InvalidateDataModel clears it.
 * The update methods check their arguments, run an update command and leave DataModel untouched,
 * so the cache does not reflect an update until the model is loaded again.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Commands;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Properties;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL
{
    public class ExplicitCommonBL : PowerShellModule, IExplicitCommonBL
    {
        #region Construction
        public ExplicitCommonBL(ICommandRunnerFactory commandRunnerFactory) : base(commandRunnerFactory)
        {
            Logger.TraceInfo(Resources.ExplicitCommonBL_Constructed);
            // Module name and relative script path, stored in properties of the PowerShellModule
            // base.
            Name = "ExplicitCommonModule";
            ModuleFile = "Cmdlets\\ExplicitCommonModule.psm1";

            // Starts empty, so the first request for the model has to load it.
            this.DataModel = null;
        } 
        #endregion

        #region IExplicitCommonBL Members

        public ExplicitCommonModel DataModel { get; protected set; }

        public ExplicitCommonModel GetExplicitDataModel(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Resources.ExplicitCommonBL_Get_Data_Model);

            // A null site gives a new empty model without running a command, and that model
            // replaces the cache.
            if (iisSiteDetails == null)
            {
                return this.DataModel = new ExplicitCommonModel();
            }

            return RefreshExplicitDataModel(iisSiteDetails);
        }


        public ExplicitCommonModel RefreshExplicitDataModel(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Resources.ExplicitCommonBL_Get_Data_Model);

            var getCmd = new GetExplicitCommonDataModelCommand(iisSiteDetails);

            // The model is read from the command after RunCommand returns, and the cache is
            // replaced even when the result is null.
            CommandRunnerFactory.Create().RunCommand(getCmd);
            this.DataModel = getCmd.DataModel;

            return DataModel;
        }

        public void InvalidateDataModel()
        {
            this.DataModel = null;
        }

        public void UpdatePasswordOptions(IISSiteDetails iisSiteDetails, PasswordOptions authenticationPasswordOptions)
        {
            if (iisSiteDetails == null)
            {
                throw new ArgumentNullException("iisSiteDetails");
            }

            if (authenticationPasswordOptions == null)
            {
                throw new ArgumentNullException("authenticationPasswordOptions");
            }

            Logger.Info(Resources.ExplicitCommonBL_Update_Password_Options);

            CommandRunnerFactory.Create().RunCommand(new UpdatePasswordOptionsCommand(iisSiteDetails, authenticationPasswordOptions));
        }


        /// <summary>
        /// Only the site details and the domain list are checked; defaultDomain may be null or
        /// empty.
        /// </summary>
        public void UpdateDomains(IISSiteDetails iisSiteDetails, List<string> domains, string defaultDomain, bool showDomainField)
        {
            if (iisSiteDetails == null)
            {
                throw new ArgumentNullException("iisSiteDetails");
            }
            if (domains == null)
            {
                throw new ArgumentNullException("domains");
            }

            Logger.Info(Resources.ExplicitCommonBL_Update_Domains);

            CommandRunnerFactory.Create().RunCommand(new UpdateDomainsCommand(iisSiteDetails, domains, defaultDomain, showDomainField));
        }

        #endregion
    }
}
