using System;
using Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.Commands;
using Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.Models;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.BL
{
    public class AccountSelfServiceBL : PowerShellModule
    {
        public AccountSelfServiceDataModel DataModel { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the AccountSelfServiceBL class
        /// </summary>
        /// <param name="commandRunnerFactory">command runner factory</param>
        public AccountSelfServiceBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            this.Name = "AccountSelfServiceModule";
            this.ModuleFile = @"Cmdlets\AccountSelfServiceModule.psm1";
            // DataModel stays null until GetDataModel has run once, so anything that reads it
            // before then must handle null.
            this.DataModel = null;
        }

        /// <summary>
        /// Retrieve the data model for account self service extension
        /// </summary>
        /// <param name="iisSiteDetails">The IIS site details to be targeted by the account self service extension</param>
        /// <returns>Data model for account self service extension page</returns>
        public AccountSelfServiceDataModel GetDataModel(IISSiteDetails iisSiteDetails)
        {
            if (iisSiteDetails == null)
            {
                throw new ArgumentNullException("iisSiteDetails");
            }
            // The command carries its own result. DataModel is read from it only after RunCommand
            // has been called, so this order must stay.
            var command = new GetAccountSelfServiceDataModelCommand(iisSiteDetails);
            // A new runner is created for each call, and no runner state is shared between
            // operations.
            var commandRunner = this.CommandRunnerFactory.Create();
            commandRunner.RunCommand(command);
            // Keep the fetched model on the instance as well as returning it, so later callers can
            // read DataModel without running the command again.
            this.DataModel = command.DataModel;
            return this.DataModel;
        }

        /// <summary>
        /// Set the default Account Self Service method.
        /// </summary>
        /// <param name="iisSiteDetails">iis site details</param>
        public void SetDefaultAccountSelfServiceMethod(IISSiteDetails iisSiteDetails)
        {
            if (iisSiteDetails == null)
            {
                throw new ArgumentNullException("iisSiteDetails");
            }
            var commandRunner = this.CommandRunnerFactory.Create();
            // The default method is restored by naming a cmdlet from the module set in the
            // constructor. The cmdlet name has to match a function exported by that module.
            commandRunner.RunCommand(new RunSetAccountSelfServiceMethodCommand(iisSiteDetails, "Set-DSDefaultAccountSelfService"));
        }

        /// <summary>
        /// Enables or disables Account Self Service methods
        /// </summary>
        /// <param name="iisSiteDetails">IIS site details</param>
        /// <param name="allowResetPassword">Set if reset password is allowed</param>
        /// <param name="allowUnlockAccount">Set if unlock account is allowed</param>
        public void SetAccountSelfServicePolicy(IISSiteDetails iisSiteDetails, bool allowResetPassword, bool allowUnlockAccount)
        {
            if (iisSiteDetails == null)
            {
                throw new ArgumentNullException("iisSiteDetails");
            }
            var commandRunner = this.CommandRunnerFactory.Create();
            // Both options are sent in one command, so the caller always supplies the full policy.
            // Passing false for an option disables it rather than leaving it as it was.
            commandRunner.RunCommand(new SetAccountSelfServicePolicyCommand(iisSiteDetails, allowResetPassword, allowUnlockAccount));
        }
    }
}
