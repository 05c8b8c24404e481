/*
 * Implements a PowerShell set cmdlet that updates the account self-service options of each
 * authentication service it receives, then saves them. ProcessRecord first asks for confirmation.
 * It then changes the account manager factory name through AccountSelfServiceManagement and the
 * reset and unlock flags on the ExplicitBL policy, all in memory. Everything is persisted with one
 * Save call at the end. Any failure before Save leaves the stored configuration unchanged and is
 * reported as a non-terminating error.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.StoreFront.Authentication.AccountSelfService.Properties;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.AccountSelfService.Cmdlets
{
    /// <summary>
    /// <para type="synopsis">
    /// Sets the options of the Account self-service on a given Authentication service.
    /// </para>
    /// <para type="description">
    /// Sets the options of the Account self-service on a given Authentication service.
    /// </para>
    /// </summary>
    [CmdletDescription("Sets Account self-service options", "Sets the options of the Account self-service on a given Authentication service.")]
    [CmdletExample(ExampleName = "Configure Account Self-Service",
        ExampleCommand = "\r\n$auth = Get-STFAuthenticationService\r\nSet-STFAccountSelfService  -AuthenticationService $auth",
        ExampleRemarks = "Configure the single authentication service to use Account self-service 'passwordManagerSelfServiceAccountManagement' factory.")]
    [CmdletExample(ExampleName = "Remove Account Self-Service",
        ExampleCommand = "\r\n$auth = Get-STFAuthenticationService\r\nSet-STFAccountSelfService  -AuthenticationService $auth -DefaultManagerFactory",
        ExampleRemarks = "Configure the single authentication service to not use account self-service.")]
    [Cmdlet(VerbsCommon.Set, "STFAccountSelfService"
     , SupportsShouldProcess = true
     , ConfirmImpact = ConfirmImpact.Medium)]
    [CmdletRelatedCmdlets(typeof(GetAccountSelfService), ExternalCmdlets = new[] { "Get-STFPasswordManagerAccountSelfService", "Set-STFPasswordManagerAccountSelfService" })]
    public class SetAccountSelfService : SDKInstallCmdletBase
    {
        private const string Noun = "AccountSelfService";
        private const string ParamSetResetManager = "ParamSetResetManager";
        // Both constants hold the same string, so every parameter tagged with either one belongs
        // to a single parameter set. As a result, PowerShell does not prevent ManagerFactoryName
        // and DefaultManagerFactory from being passed together.
        private const string ParamSetConfigureSelfService = ParamSetResetManager;

        /// <summary>
        /// <para type="description">
        /// The Authentication service to which Account Self-Service settings will be applied to.
        /// </para>
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication service to which Account Self-Service settings will be applied to.")]
        [Parameter(ParameterSetName = ParamSetResetManager)]
        [Alias("InputObject")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// <para type="description">
        /// The account self-service factory to use for the Authentication service.
        /// </para>
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Account self-service factory to use for the Authentication service.")]
        [Parameter(ParameterSetName = ParamSetResetManager)]
        [ValidateNotNull]
        public string ManagerFactoryName { get; set; }

        /// <summary>
        /// <para type="description">
        /// Set the default account self-service method, which is to disable account self-service.
        /// </para>
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Set the default account self-service method, which is to disable account self-service.")]
        [Parameter(ParameterSetName = ParamSetResetManager)]
        public SwitchParameter DefaultManagerFactory { get; set; }

        /// <summary>
        /// <para type="description">        
        /// Allow self-service reset password.
        /// </para>
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Allow self-service reset password.")]
        [Parameter(ParameterSetName = ParamSetResetManager)]
        public bool AllowResetPassword { get; set; }

        /// <summary>
        /// <para type="description">        
        /// Allow self-service account unlock.
        /// </para>
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Allow self-service account unlock.")]
        [Parameter(ParameterSetName = ParamSetResetManager)]
        public bool AllowUnlockAccount { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // With -WhatIf, or when the user declines the Medium-impact confirmation, the
                // record is skipped before anything is read or changed.
                if (!ShouldProcess(AuthenticationService.ToString()))
                {
                    return;
                }

                // ExplicitBL is fetched before the factory name is touched, so a service without
                // ExplicitBL throws before any setting changes.
                ExplicitBL explictBL = AuthenticationService.AuthenticationSettings.GetAuthenticationSetting<ExplicitBL>();
                if (explictBL == null)
                {
                    throw new Exception(@Resources.ExplictConfigurationNotFound);
                }

                AccountSelfServiceManagement accountSelfServiceManagement = new AccountSelfServiceManagement();
                // The check is on whether the parameter was bound, not on the property value. If a
                // name is passed, it takes priority over -DefaultManagerFactory. If neither is
                // given, the stored factory name is left as it is.
                if (ParameterIsPresent("ManagerFactoryName"))
                {
                    WriteDebug(string.Format("Configuring the Authentication Service '{0}' with self-service account manager factory '{1}'.", AuthenticationService.ToString(), ManagerFactoryName));
                    accountSelfServiceManagement.ConfigureSelfServiceAccountManagerFactoryName(AuthenticationService, ManagerFactoryName);
                }
                else if (DefaultManagerFactory)
                {
                    WriteDebug(string.Format("Configuring the Authentication Service '{0}' with with no self-service account manager factory.", AuthenticationService.ToString()));
                    // No name is passed here, so the stored factory name becomes an empty string,
                    // the state that the help text describes as account self-service disabled.
                    accountSelfServiceManagement.ConfigureSelfServiceAccountManagerFactoryName(AuthenticationService);
                }

                // A bool parameter reads false when it is omitted, so the parameter name is passed
                // to tell an omitted flag from an explicit $false. The current policy value is
                // supplied as the default for when the parameter is absent.
                explictBL.AccountManagementPolicy.AllowResetPassword = GetParameterValueOrDefault<bool>("AllowResetPassword", this.AllowResetPassword, explictBL.AccountManagementPolicy.AllowResetPassword);
                explictBL.AccountManagementPolicy.AllowUnlockAccount = GetParameterValueOrDefault<bool>("AllowUnlockAccount", this.AllowUnlockAccount, explictBL.AccountManagementPolicy.AllowUnlockAccount);

                // Save writes the factory name and both policy flags together. If an exception is
                // thrown earlier in the block, none of them are persisted.
                AuthenticationService.Save();
            }
            catch (Exception ex)
            {
                // The exception is logged with the shared constants and reported as a
                // non-terminating error keyed by its full type name, so later services in the
                // pipeline are still processed.
                LogException(ex, CmdletConstants.AccountSelfService, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
