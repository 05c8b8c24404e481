/*
 * Each public method builds one PowerShell command object, runs it through a runner from the
 * factory and, for reads, returns what the command collected. The class keeps no state between
 * calls except the factory and the module name and file set at construction, so the methods can be
 * called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Commands;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Model;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Powershell.Commands;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.BL
{
    /// <summary>
    /// Runs each command through the GallaVik PowerShell module, with a fresh runner per call.
    /// </summary>
    public class GallaVikBL : PowerShellModule, IGallaVikBL
    {
        public GallaVikBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo(Properties.Resources.GallaVikBL_Constructed);

            // Name and ModuleFile are assigned after the base constructor has run; the module path
            // is relative, not rooted.
            Name = "GallaVikModule";
            ModuleFile = @"Cmdlets\GallaVikModule.psm1";
        }

        public DataModel GetDataModel(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Properties.Resources.GallaVikBL_Get_Data_Model);

            var cmd = new GetGallaVikDataModelCommand(iisSiteDetails);
            CommandRunnerFactory.Create().RunCommand(cmd);
            // Null when the command received no result, since only SetResult assigns DataModel.
            return cmd.DataModel;
        }

        public List<DataModel> GetSummaries()
        {
            var cmd = new GetGallaVikSummariesCommand();
            CommandRunnerFactory.Create().RunCommand(cmd);
            // Not null: the command creates an empty list in its constructor and SetResult only
            // adds to it.
            return cmd.Summaries;
        }
        
        public void SetPasswordRequired(IISSiteDetails iisSiteDetails, bool passwordRequired)
        {
            Logger.Info(Properties.Resources.GallaVikBL_Update_PasswordRequired);

             var cmd = new UpdatePasswordRequiredCommand(iisSiteDetails, passwordRequired);
             CommandRunnerFactory.Create().RunCommand(cmd);
        }
        
        public void UpdateGateways(IISSiteDetails authLocation, List<RoamingModel.DTO.ExtendedGatewayDTO> gateways)
        {
            Logger.Info(Properties.Resources.GallaVikBL_Update_Gateways);

            // List<T> is invariant, so Cast re-types each ExtendedGatewayDTO as GatewayDTO into a
            // new list. A null gateways list throws here.
            var cmd = new UpdateGatewaysCommand(authLocation, gateways.Cast<RoamingModel.DTO.GatewayDTO>().ToList());
            CommandRunnerFactory.Create().RunCommand(cmd);
        }
    }
}
