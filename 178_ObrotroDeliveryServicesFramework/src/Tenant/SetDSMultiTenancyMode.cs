/*
 * Switches the framework to multiple-tenant mode; if it is already in that mode, the cmdlet only
 * writes a trace line. Otherwise the switch is refused when any feature instances exist, or when
 * the stored admin console operation mode is set to something other than MultipleTenant or
 * FirstUse. On success it sets the MultipleTenancyMode flag and the operation mode on the
 * controller, writes the same mode as a platform property, and saves the controller. Refusals are
 * thrown as custom exceptions and end up in the shared catch as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions;
    using Obrotro.DeliveryServices.Framework.Administration.Properties;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    /// <summary>
    /// Set DS Multitenancy mode.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, MultiTenantNoun, SupportsShouldProcess = false)]
    public class SetDSMultiTenancyMode : DSTenantBase
    {
        private const string AdminConsoleOperationModeKey = "AdminConsoleOperationMode";
        public const string MultipleTenantModeValue = "MultipleTenant";
        public const string FirstUseModeValue = "FirstUse";

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                try
                {
                    IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;
                    if (!controller.IsMultipleTenancyMode)
                    {
                        // The feature instance check runs first, so when both conditions fail,
                        // FeatureInstancesExistException is the error reported.
                        if (controller.FeatureInstances.Count > 0)
                        {
                            TraceLine("Cannot switch to multiple tenant mode, {0} feature instances exist", controller.FeatureInstances.Count);
                            throw new FeatureInstancesExistException(Resources.FeaturesExistError);
                        }
                        var operationMode = controller.GetFrameworkProperty(AdminConsoleOperationModeKey);
                        // A null mode (the property was never set) is accepted. Any other value
                        // must equal one of the two constants exactly; string equality is ordinal
                        // and case-sensitive, so "firstuse" is rejected.
                        if (operationMode != null && !MultipleTenantModeValue.Equals(operationMode) && !FirstUseModeValue.Equals(operationMode))
                        {
                            TraceLine("Cannot switch to multiple tenant mode, framework set to {0} mode", operationMode);
                            throw new IncompatibleModeException(string.Format(Resources.FrameworkModeIncompatibleError, operationMode));
                        }
                        // The flag is stored as text, and true.ToString() yields "True".
                        controller.SetFrameworkProperty("MultipleTenancyMode", true.ToString());
                        controller.SetFrameworkProperty(AdminConsoleOperationModeKey, MultipleTenantModeValue);
                        // The platform property is written before controller.Save, so it is
                        // already updated when Save runs.
                        StoreFrontRegistry.SetPlatformProperty(AdminConsoleOperationModeKey, MultipleTenantModeValue);
                        controller.Save();
                    }
                    else
                    {
                        TraceLine("Already in Multiple Tenant mode, no action required");
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    var err = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(err);
                }
            }
        }
    }
}
