/*
 * Decides whether a Wing resource can be powered off or assigned, runs that operation on the
 * resource's MPSDesktopControl, and turns exceptions from the control call into a
 * MachinePowerOffResult or DesktopAssignmentResult instead of letting them escape. Each operation
 * passes through a gate method that returns the control only when the resource is enabled and
 * allows the operation, and the Supports methods share those same gates. Failures are reduced to
 * short error ids. Power-off first looks for an XmlErrorId on a nested XmlClientException and
 * otherwise maps a TransactionStatusException's ErrorId through a table. Assignment uses only its
 * own table.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using com.obrotro.wing;
    using com.obrotro.wing.core;
    using com.obrotro.wing.core.mpssource;
    using com.obrotro.wing.core.xmlclient.types;
    using com.obrotro.wing.types;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.DesktopAssignment;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.MachinePowerOff;
    using Obrotro.DeliveryServices.WING.Adaptors;

    using Tracer = Obrotro.DeliveryServices.Diagnostics.Tracer;

    using InternalAPI.MPSSourceApi;

    using PublicAPI.WingAPI;

    /// <summary>
    /// Holds no mutable state, only two read-only error-id tables and the tracer, so
    /// PowerOffAllAsync can run several PowerOffAsync calls through it at once.
    /// </summary>
    public static class MachineControlUtilities
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Maps a TransactionStatusException.ErrorId to the id placed on power-off results; for
        /// example "ServerTimedOut" becomes "timed-out". GetErrorId falls back to the raw id for
        /// keys not listed here.
        /// </summary>
        private static readonly Dictionary<string, string> MACHINE_POWER_OFF_STATUS_EXCEPTION_MAPPED_ERROR_IDS = new Dictionary<string, string>
                                                                                        {
                                                                                            { "CharlotteErrorUnspecified", "unspecified" },
                                                                                            { "WorkstationInMaintenancePowerOff", "in-maintenance-mode" },
                                                                                            { "NoMachineFoundForUser", "no-machine" },
                                                                                            { "OperationNotSupported", "not-supported" },
                                                                                            { "OperationInProgress", "operation-in-progress" },
                                                                                            { "ServerTimedOut", "timed-out" },
                                                                                            { "WorkspaceControlNotTrusted", "not-trusted" },
                                                                                            { "unspecified", "unspecified" }
                                                                                        };

        /// <summary>
        /// Assignment counterpart of the power-off table, used only by
        /// GetDesktopAssignmentResultFromTransactionStatusException; for example
        /// "NoAvailableWorkstation" becomes "no-available-workstation".
        /// </summary>
        private static readonly Dictionary<string, string> ASSIGN_DESKTOP_STATUS_EXCEPTION_MAPPED_ERROR_IDS = new Dictionary<string, string>
                                                                                 {
                                                                                     { "CharlotteErrorUnspecified", "unspecified" }, 
                                                                                     { "unspecified", "unspecified" },
                                                                                     { "NoAvailableWorkstation", "no-available-workstation" },
                                                                                     { "ConnectionRefused", "connection-refused" },
                                                                                     { "ResourceUnavailable", "resource-unavailable" }
                                                                                 };

        /// <summary>
        /// True only when the power-off gate passes and the resource also yields a non-null desktop
        /// control. Whenever this is false, PowerOff and PowerOffAsync return an unavailable result
        /// without calling the control.
        /// </summary>
        public static bool SupportsMachinePowerOff(Resource resource)
        {
            return GetDesktopControlForPowerOff(resource) != null;
        }

        /// <summary>
        /// Powers off every given resource concurrently and returns the single result whose
        /// PowerOffResultType has the lowest numeric value. An empty list gives null, because
        /// FirstOrDefault finds nothing.
        /// </summary>
        public static async Task<MachinePowerOffResult> PowerOffAllAsync(IRequestWrapper requestWrapper, IList<ResourceWrapper> resources, MachinePowerOffSettings settings)
        {
            // ToArray starts every PowerOffAsync call here, so the operations overlap. A null
            // request makes each task fault, and awaiting WhenAll rethrows that
            // ArgumentNullException.
            var powerOffTasks = resources.Select(r => PowerOffAsync(requestWrapper, r.Resource, settings)).ToArray();
            await Task.WhenAll(powerOffTasks);

            // Reading Result does not block, because WhenAll has already completed every task; the
            // results keep the order of the input list.
            var powerOffResults = powerOffTasks.Select(t => t.Result).ToArray();

            // OrderBy is stable, so among results with the same type value the one from the
            // earliest resource wins. Example: results with type values 2, 0 and 0 from resources
            // A, B and C give B's result.
            var sortResults = powerOffResults.OrderBy(res => (int)res.PowerOffResultType).ToArray();

            var combinedResult = sortResults.FirstOrDefault();

            return combinedResult;
        }

        /// <summary>
        /// Synchronous power-off of one resource. Both arguments are checked before anything else;
        /// once the control call starts, every exception is caught and turned into the returned
        /// result.
        /// </summary>
        public static MachinePowerOffResult PowerOff(IRequestWrapper request, Resource resource, MachinePowerOffSettings powerOffSettings)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }

            var resourceId = resource.GetId();

            // Null here means the resource is disabled, cannot power off, or has no control; in
            // that case the control is never called.
            var mpsDesktopControl = GetDesktopControlForPowerOff(resource);
            if (mpsDesktopControl == null)
            {
                return MachinePowerOffResult.CreateUnavailable();
            }

            // C# takes the first matching catch, so the general Exception handler has to stay
            // last. The specific handlers decide between an unavailable result and a failed one.
            try
            {
                // Blocking call on the control; success is reported only if it returns without
                // throwing.
                mpsDesktopControl.powerOff(request.Context);

                return MachinePowerOffResult.CreateSuccessful();
            }
            catch (AccessTokenException e)
            {
                // The id comes from a nested XmlClientException, or from the exception itself if
                // it is a TransactionStatusException; otherwise it is null.
                var errorId = GetMachinePowerOffErrorId(e);
                Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} due to security problem: {1}", resourceId, e.Message);

                return MachinePowerOffResult.CreateUnavailable().With(x => x.XmlErrorId = errorId);
            }
            catch (SourceIOException ex)
            {
                // Farm I/O failures are classified by their inner exception, not by the
                // SourceIOException itself, and they always yield a failed result.
                Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} due to farm failure: {1}", resourceId, ex.Message);
                string errorId;

                // The helper assigns errorId through its out parameter before With runs, so the
                // lambda copies that same id onto the result as XmlErrorId.
                return GetResultFromTransactionStatusException(ex.InnerException, out errorId).With(
                    x => x.XmlErrorId = errorId);
            }
            catch (DesktopUnavailableException exception)
            {
                // Handled like the farm-failure branch: the inner exception decides the id, and
                // the result is a failed one.
                Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} as unavailable: {1}", resourceId, exception.Message);
                string errorId;
                return GetResultFromTransactionStatusException(exception.InnerException, out errorId).With(x => x.XmlErrorId = errorId);
            }
            catch (ResourceUnavailableException ex)
            {
                // Unavailable and missing resources give an unavailable result carrying whatever
                // id the two lookups find, which may be null.
                var errorId = GetMachinePowerOffErrorId(ex);
                Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} as unavailable: {1}", resourceId, ex.Message);

                return MachinePowerOffResult.CreateUnavailable().With(x => x.XmlErrorId = errorId);
            }
            catch (NoSuchResourceException exception)
            {
                var errorId = GetMachinePowerOffErrorId(exception);
                Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} as missing/deleted/not-allowed: {1}", resourceId, exception.Message);

                return MachinePowerOffResult.CreateUnavailable().With(x => x.XmlErrorId = errorId);
            }
            catch (Exception ex)
            {
                // Anything unexpected is reported as failed rather than unavailable. The id is
                // both passed to CreateFailed and set as XmlErrorId.
                var errorId = GetMachinePowerOffErrorId(ex);
                Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} duie to unexpected error: {1}", resourceId, ex.Message);

                return MachinePowerOffResult.CreateFailed(errorId).With(x => x.XmlErrorId = errorId);
            }
        }

        /// <summary>
        /// Asynchronous twin of PowerOff, with the same checks and the same mapping from exceptions
        /// to results; keep the two in step so both report the same ids. Because the method is
        /// async, argument exceptions surface on the returned task rather than at call time.
        /// </summary>
        public static async Task<MachinePowerOffResult> PowerOffAsync(IRequestWrapper request, Resource resource, MachinePowerOffSettings powerOffSettings)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }

            var resourceId = resource.GetId();

            var desktopControl = GetDesktopControlForPowerOff(resource);
            if (desktopControl == null)
            {
                return MachinePowerOffResult.CreateUnavailable();
            }

            try
            {
                // Exceptions from the awaited call reach the catch blocks below exactly as in the
                // synchronous version.
                await desktopControl.powerOffAsync(request.Context);

                return MachinePowerOffResult.CreateSuccessful();
            }
            catch (AccessTokenException e)
            {
                var errorId = GetMachinePowerOffErrorId(e);
                Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} due to security problem: {1}", resourceId, e.Message);

                return MachinePowerOffResult.CreateUnavailable().With(x => x.XmlErrorId = errorId);
            }
            catch (SourceIOException ex)
            {
                Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} due to farm failure: {1}", resourceId, ex.Message);
                string errorId;

                return GetResultFromTransactionStatusException(ex.InnerException, out errorId).With(
                    x => x.XmlErrorId = errorId);
            }
            catch (DesktopUnavailableException exception)
            {
                Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} as unavailable: {1}", resourceId, exception.Message);
                string errorId;
                return GetResultFromTransactionStatusException(exception.InnerException, out errorId).With(x => x.XmlErrorId = errorId);
            }
            catch (ResourceUnavailableException ex)
            {
                var errorId = GetMachinePowerOffErrorId(ex);
                Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} as unavailable: {1}", resourceId, ex.Message);

                return MachinePowerOffResult.CreateUnavailable().With(x => x.XmlErrorId = errorId);
            }
            catch (NoSuchResourceException exception)
            {
                var errorId = GetMachinePowerOffErrorId(exception);
                Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} as missing/deleted/not-allowed: {1}", resourceId, exception.Message);

                return MachinePowerOffResult.CreateUnavailable().With(x => x.XmlErrorId = errorId);
            }
            catch (Exception ex)
            {
                var errorId = GetMachinePowerOffErrorId(ex);
                Tracer.WriteInformation("Failed to perform poweroff operation on resource {0} duie to unexpected error: {1}", resourceId, ex.Message);

                return MachinePowerOffResult.CreateFailed(errorId).With(x => x.XmlErrorId = errorId);
            }
        }

        /// <summary>
        /// True only when the assignment gate passes and the resource yields a non-null desktop
        /// control.
        /// </summary>
        public static bool SupportsAssign(Resource resource)
        {
            return GetDesktopControlForAssign(resource) != null;
        }

        /// <summary>
        /// Assigns a desktop and returns the string from the control's assign call in a successful
        /// result. Unlike power-off, it logs failures as errors with the full exception and
        /// attaches no XmlErrorId.
        /// </summary>
        public static DesktopAssignmentResult Assign(IRequestWrapper request, Resource resource, DesktopAssignmentSettings settings)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }

            var resourceId = resource.GetId();

            // Null unless the resource is enabled and uses assign-on-first-use.
            var mpsDesktopControl = GetDesktopControlForAssign(resource);
            if (mpsDesktopControl == null)
            {
                return DesktopAssignmentResult.CreateUnavailable();
            }

            try
            {                
                string sessionId = mpsDesktopControl.assign(request.Context);               

                return DesktopAssignmentResult.CreateSuccessful(sessionId);
            }
            catch (AccessTokenException e)
            {
                // Security, unavailable-resource, missing-resource and device-info errors all map
                // to a plain unavailable result with no error id.
                Tracer.WriteError("Failed to perform assignment operation on resource {0} due to security problem: {1}", resourceId, e);

                return DesktopAssignmentResult.CreateUnavailable();
            }
            catch (SourceIOException ex)
            {
                Tracer.WriteError("Failed to perform assignment operation on resource {0} due to farm failure: {1}", resourceId, ex);

                // Only a TransactionStatusException as the inner exception produces a mapped id;
                // any other inner exception gives a failed result with a null id.
                return GetDesktopAssignmentResultFromTransactionStatusException(ex.InnerException);
            }
            catch (DesktopUnavailableException ex)
            {
                Tracer.WriteError("Failed to perform assignment operation on resource {0} as unavailable: {1}", resourceId, ex);

                return GetDesktopAssignmentResultFromTransactionStatusException(ex.InnerException);
            }
            catch (ResourceUnavailableException ex)
            {
                Tracer.WriteError("Failed to perform assignment operation on resource {0} as unavailable: {1}", resourceId, ex);

                return DesktopAssignmentResult.CreateUnavailable();
            }
            catch (NoSuchResourceException ex)
            {
                Tracer.WriteError("Failed to perform assignment operation on resource {0} as missing/deleted/not-allowed: {1}", resourceId, ex);

                return DesktopAssignmentResult.CreateUnavailable();
            }
            catch (DeviceInfoException ex)
            {
                Tracer.WriteError("Failed to perform assignment operation on resource {0} due to invalid client device info: {1}", resourceId, ex);

                return DesktopAssignmentResult.CreateUnavailable();
            }
            catch (Exception ex)
            {
                Tracer.WriteError("Failed to perform assignment operation on resource {0} due to unexpected error: {1}", resourceId, ex);

                // Unexpected errors use the fixed id "unspecified" instead of looking one up.
                return DesktopAssignmentResult.CreateFailed("unspecified");
            }
        }

        /// <summary>
        /// Classifies a power-off failure. It returns a failed result and hands the id back through
        /// errorId, so callers can also store it as XmlErrorId. A non-null id is logged as
        /// information; a null id means neither lookup recognised the exception, and that is logged
        /// as an error.
        /// </summary>
        private static MachinePowerOffResult GetResultFromTransactionStatusException(Exception exception, out string errorId)
        {
            errorId = GetMachinePowerOffErrorId(exception);
            if (errorId != null)
            {
                Tracer.WriteInformation("MachinePowerOff failed with errorId: '{0}' from {1}", errorId, exception);
            }
            else
            {
                Tracer.WriteError("Unexpected MachinePowerOff transaction exception: {0}", exception);
            }

            return MachinePowerOffResult.CreateFailed(errorId);
        }

        /// <summary>
        /// An XmlClientException id takes priority, and the TransactionStatusException table is
        /// consulted only when none is found. Example: a TransactionStatusException with ErrorId
        /// "OperationInProgress" and no nested XmlClientException gives "operation-in-progress".
        /// </summary>
        private static string GetMachinePowerOffErrorId(Exception exception)
        {
            return GetXmlErrorId(exception) ?? GetErrorId(exception, MACHINE_POWER_OFF_STATUS_EXCEPTION_MAPPED_ERROR_IDS);
        }

        /// <summary>
        /// Uses GetNestedExceptionOfType to find an XmlClientException and returns its XmlErrorId,
        /// or null when that call finds nothing.
        /// </summary>
        private static string GetXmlErrorId(Exception exception)
        {
            var xmlException = exception.GetNestedExceptionOfType<XmlClientException>(true);
            return xmlException == null ? null : xmlException.XmlErrorId;
        }

        /// <summary>
        /// Assignment counterpart of GetResultFromTransactionStatusException. It never looks for an
        /// XmlClientException and consults only the assignment table.
        /// </summary>
        private static DesktopAssignmentResult GetDesktopAssignmentResultFromTransactionStatusException(Exception exception)
        {
            var errorId = GetErrorId(exception, ASSIGN_DESKTOP_STATUS_EXCEPTION_MAPPED_ERROR_IDS);
            if (errorId != null)
            {
                Tracer.WriteInformation("Desktop assignment failed with errorId: '{0}' from {1}", errorId, exception);
            }
            else
            {
                Tracer.WriteError("Unexpected Desktop assignment transaction exception: {0}", exception);
            }

            return DesktopAssignmentResult.CreateFailed(errorId);
        }

        /// <summary>
        /// Returns null unless the exception itself is a TransactionStatusException; it does not
        /// search nested exceptions. The raw ErrorId is passed as both key and fallback, so a
        /// listed id is translated and an unlisted one such as "Foo" is returned as it is.
        /// </summary>
        private static string GetErrorId(Exception exception, Dictionary<string, string> errorCodeDictionary)
        {
            var transactionStatusException = exception as TransactionStatusException;
            if (transactionStatusException == null)
            {
                return null;
            }

            var errorId = errorCodeDictionary.GetOrDefault(
                transactionStatusException.ErrorId,
                transactionStatusException.ErrorId);

            Tracer.WriteInformation(
                "Machine control failed with errorId: '{0}' (from underlying transaction errorId: '{1}')",
                errorId,
                transactionStatusException.ErrorId);

            return errorId;
        }

        private static MPSDesktopControl GetDesktopControlForPowerOff(Resource resource)
        {
            return IsPowerOffAllowed(resource) ? resource.GetDesktopControl() : null;
        }

        /// <summary>
        /// A null resource, a disabled one, or one whose GetDesktopCanPowerOff is false blocks
        /// power-off. The null check comes first, so the other calls are never made on null.
        /// </summary>
        private static bool IsPowerOffAllowed(Resource resource)
        {
            return resource != null && resource.GetEnabled() && resource.GetDesktopCanPowerOff();
        }

        private static MPSDesktopControl GetDesktopControlForAssign(Resource resource)
        {
            return IsAssignAllowed(resource) ? resource.GetDesktopControl() : null;
        }

        /// <summary>
        /// Assignment is allowed only for enabled resources whose assignment type is
        /// ASSIGN_ON_FIRST_USE; any other type blocks it.
        /// </summary>
        private static bool IsAssignAllowed(Resource resource)
        {
            return resource != null && resource.GetEnabled() && resource.GetDesktopAssignmentType() == DesktopAssignmentType.ASSIGN_ON_FIRST_USE;
        }
    }
}
