/*
 * Exposes the legacy PNA support operations for stores as calls into a PowerShell module. Each
 * public method logs, builds one command object from its arguments, and runs it on a new runner
 * from CommandRunnerFactory.Create(). The constructor sets the module name and the module file
 * path, which is relative. That module must provide the cmdlets the commands invoke. Only
 * SetDefaultPnaStore adds its own error handling, and only GetDefaultPnaConfigUrl returns a value,
 * which it reads back from the command after the run.
 */
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Resources = Obrotro.DeliveryServices.Admin.Stores.PowerShell.Properties.Resources;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell
{
    /// <summary>
    /// Plugin for PS integration for StoreFront (Legacy Support related operations). Not intended to be called outside this assembly.
    /// Use the interface ILegacySupportBL to use this PS integration
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1623:PropertySummaryDocumentationMustMatchAccessors", Justification = "Reviewed. Suppression is OK here. Comment is near, but not CLOSE enough for it to be 'same statement'.")]
    public class LegacySupportBL : PowerShellModule, ILegacySupportBL
    {
        public LegacySupportBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed LegacySupportBL");
            // Name and ModuleFile are base-class settings. ModuleFile is a relative path under a
            // Cmdlets folder, so the base class has to resolve where the module lives.
            Name = @"LegacySupportModule";
            ModuleFile = @"Cmdlets\LegacySupportModule.psm1";
        }

        #region Implementation of ILegacySupportBL

        public void EnablePnaSupport(IISSiteDetails storeSiteDetails, bool allowUserPasswordChange, bool isAnonymous)
        {
            Logger.TraceInfo(Resources.LegacySupportBL_EnableLegacySupport, storeSiteDetails.FriendlyName);
            // The password-change and anonymous flags are passed straight to the command. This
            // method does no checking of them.
            var enableLegacySupport = new EnablePnaSupportCommand(storeSiteDetails, allowUserPasswordChange, isAnonymous);
            CommandRunnerFactory.Create().RunCommand(enableLegacySupport);
        }

        public void DisablePnaSupport(IISSiteDetails storeSiteDetails)
        {
            Logger.TraceInfo(Resources.LegacySupportBL_DisableLegacySupport, storeSiteDetails.FriendlyName);
            var disableLegacySupport = new DisablePnaSupportCommand(storeSiteDetails);
            CommandRunnerFactory.Create().RunCommand(disableLegacySupport);
        }

        /// <summary>
        /// The site is identified by its numeric ID rather than by IISSiteDetails, so no store
        /// friendly name appears in the log message.
        /// </summary>
        public void ClearDefaultPnaStore(long siteId)
        {
            Logger.TraceInfo(Resources.LegacySupportBL_ClearDefaultPnaStore, siteId);
            var clearDefaultPnaStore = new ClearDefaultPnaStoreCommand(siteId);
            CommandRunnerFactory.Create().RunCommand(clearDefaultPnaStore);
        }

        public void SetDefaultPnaStore(long siteId, string pnaConfigFileUrl)
        {
            Logger.TraceInfo(Resources.LegacySupportBL_SetDefaultPnaStore, siteId, pnaConfigFileUrl);

            // Both constructing the command and running it are inside the try, so a failure in
            // either one is logged.
            try
            {
                var setDefaultPnaStore = new SetDefaultPnaStoreCommand(siteId, pnaConfigFileUrl);
                CommandRunnerFactory.Create().RunCommand(setDefaultPnaStore);
            }
            catch
            {
                // A warning is logged and the same exception is rethrown with its stack trace
                // intact, so callers still see the failure.
                Logger.Warning(Resources.LegacySupportBL_FailedToSetDefaultStore);
                throw;
            }
        }

        public string GetDefaultPnaConfigUrl(long siteId)
        {
            Logger.TraceInfo(Resources.LegacySupportBL_GetDefaultPnaConfigUrl, siteId);
            var getDefaultPnaConfigUrl = new GetDefaultPnaConfigUrlCommand(siteId);
            CommandRunnerFactory.Create().RunCommand(getDefaultPnaConfigUrl);
            // The value is available only after RunCommand has finished. It comes from the command
            // object that was run, not from the runner.
            return getDefaultPnaConfigUrl.DefaultPnaConfigUrl;
        }

        public void SetPasswordChangeOptionForPnaStoresUsingAuthService(IISSiteDetails authSiteDetails, bool allowUserPasswordChange)
        {
            Logger.TraceInfo(Resources.LegacySupportBL_SetPasswordChangeOptionForAllPnaStore);
            // The command takes the authentication service's site details rather than a single
            // store, so the option applies to the PNA stores that use that service.
            var setPasswordChangeOption = new SetPasswordChangeOptionForPnaStoresUsingAuthServiceCommand(authSiteDetails, allowUserPasswordChange);
            CommandRunnerFactory.Create().RunCommand(setPasswordChangeOption);
        }

        #endregion
    }
}
