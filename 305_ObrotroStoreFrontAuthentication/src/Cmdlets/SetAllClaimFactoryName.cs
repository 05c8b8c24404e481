/*
 * Implements Set-STFClaimsFactoryNames, which assigns one claims factory name across an
 * authentication service's settings. It first sets the name on the ChangePassword part of the
 * settings stored under the common forms key. It then uses reflection to set every public,
 * writable instance property named ClaimsFactoryName on each non-null setting, and finally saves
 * the service once. Failures are logged and reported as a non-terminating error naming the
 * service's site id and virtual path.
 */
namespace Obrotro.StoreFront.Authentication.Cmdlets
{
    using System;
    using System.Reflection;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using System.Management.Automation;

    /// <summary>
    /// Provides a method to set all the claims factory names.
    /// </summary>
    [CmdletDescription("Sets all the claims factory names.")]
    [CmdletExample(ExampleName = "Simple example", ExampleCommand = @"Set-STFClaimsFactoryNames -AuthenticationService $authenticationService -ClaimsFactoryName 'FASClaimsFactory'", ExampleRemarks = "This example sets all the claims factory names to be: FASClaimsFactory in the specified authentication service.")]
    [Cmdlet(VerbsCommon.Set, "STFClaimsFactoryNames", SupportsShouldProcess = true)]
    public class SetAllClaimFactoryName : SDKCmdletBase
    {
        /// <summary>
        /// Noun text used in error messages.
        /// </summary>
        private const string Noun = "ClaimsFactoryNames";

        /// <summary>
        /// The common forms key name.
        /// </summary>
        private const string CommonFormsKey = "commonExplicitEndpoints";

        /// <summary>
        /// The name of the claims factory property.
        /// </summary>
        private const string ClaimsFactoryPropertyName = "ClaimsFactoryName";

        /// <summary>
        /// Gets or sets the claims factory name to use.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true, HelpMessage = "The name of the claims factory to use")]
        [ValidateNotNullOrEmpty]
        public string ClaimsFactoryName { get; set; }

        /// <summary>
        /// Gets or sets the Authentication Service which should be updated.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true, HelpMessage = "The authentication service to update")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// Overridden routine which process the powershell command. See <see href="http://msdn.microsoft.com/en-us/library/system.management.automation.cmdlet.processrecord.aspx">Cmdlet.ProcessRecord</see>.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                TraceLine(string.Format("{0}::ProcessRecord", this.CmdletName));

                if (!this.ShouldProcess(this.CmdletName))
                {
                    return;
                }

                // ChangePassword is a nested object, and the reflection loop below only inspects
                // each setting's own top-level properties, so that name has to be set explicitly
                // here.
                if (this.AuthenticationService.AuthenticationSettings.ContainsKey(CommonFormsKey))
                {
                    // The as cast yields null when the entry is not a CommonFormsAuthentication,
                    // in which case this step is skipped.
                    var commonForms = this.AuthenticationService.AuthenticationSettings[CommonFormsKey] as CommonFormsAuthentication;
                    if (commonForms != null)
                    {
                        commonForms.ChangePassword.ClaimsFactoryName = this.ClaimsFactoryName;
                    }
                }

                // The common forms entry is visited again here, so any ClaimsFactoryName property
                // of its own is also set.
                foreach (var setting in this.AuthenticationService.AuthenticationSettings.Values)
                {
                    if (setting != null)
                    {
                        // Setting values differ in type, so the property is looked up per value. A
                        // setting whose type has no public instance ClaimsFactoryName, or only a
                        // getter, is left alone.
                        var property = setting.GetType().GetProperty(ClaimsFactoryPropertyName, BindingFlags.Instance | BindingFlags.Public);
                        if (property != null && property.CanWrite)
                        {
                            // If the property's type cannot take a string, SetValue throws an
                            // ArgumentException. The catch then reports it and Save is not
                            // reached, although settings already changed in memory keep the new
                            // name.
                            property.SetValue(setting, this.ClaimsFactoryName, null);
                        }
                    }
                }

                // Called once after every setting has been updated, so none of the changes above
                // are persisted unless the whole loop completes.
                this.AuthenticationService.Save();

                TraceLine(string.Format("{0}::ProcessRecord completed", this.CmdletName));
            }
            catch (Exception ex)
            {
                this.LogException(ex, CmdletConstants.AuthenticationService, CmdletConstants.StoreFrontCategory);

                // The error message includes the service's site id and virtual path together with
                // the original message.
                this.WriteError(new ErrorRecord(new Exception(string.Format(Properties.Resources.SetClaimsFactoryNamesError, this.AuthenticationService.SiteId, this.AuthenticationService.VirtualPath, ex.Message), ex), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
