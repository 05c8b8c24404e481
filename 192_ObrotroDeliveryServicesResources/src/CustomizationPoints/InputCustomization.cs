/*
 * Checks and applies what a user-supplied input modifier returns: farm sets, device info and
 * access conditions. The constructor records the server names of each configured farm. It also
 * sets a server filter on every MPS source provider found in those farms. Modify calls the
 * modifier and rejects null results. It checks the returned farm and server names against the
 * recorded ones, then writes the converted values into both the WING context and the customization
 * data. Servers of a configured farm that the modifier left out are stored on the data as filtered
 * out.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.CustomizationPoints
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;

    using com.obrotro.wing.core;

    using PublicAPI.coreapi;

    /// <summary>
    /// Customization point for running a modifier operating on the input of an enumeration or launch.
    /// </summary>
    public class InputCustomization : BaseCustomizationPoint<IInputModifier>
    {
        /// <summary>
        /// Maps each configured farm name to the server names found for it. It is filled only in
        /// the constructor and stays null when the modifier is a null modifier.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> configuredFarmsAndServers;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputCustomization"/> class.
        /// </summary>
        /// <param name="modifier">Value to be initialized with.</param>
        /// <param name="fullFarmSetsContext">All the available farms. Used for validation and injecting functionality to the <see cref="IMpsSource"/> providers.</param>
        public InputCustomization(IInputModifier modifier, Models.FarmSetsContext fullFarmSetsContext)
            : base(modifier, "Input")
        {
            // With a null modifier the map is never built and no filter is set. Modify returns
            // early in the same case, so the null map is never read.
            if (this.IsNullModifier)
            {
                return;
            }

            // A null context gives an empty map, and then every farm name the modifier returns
            // fails validation.
            var farms = fullFarmSetsContext?.Farms ?? new List<ISource>();
            // ToDictionary throws if two configured farms share a name.
            this.configuredFarmsAndServers = farms.ToDictionary(
                farm => farm.Name,
                farm => new HashSet<string>(ProviderUtilities.FindFarmServers(farm)));

            // Inject into xenapp providers the code for this modifier, which gets the farm server name
            // and performs a verification if the server name is allowed.
            foreach (var mpsSource in farms.SelectMany(ProviderUtilities.FindProvidersByType<IMpsSource>))
            {
                // The filter is a static method on CustomizationsManager, so it does not read this
                // instance's map.
                mpsSource.FilterFunc = CustomizationsManager.IsServerEnumerationAllowed;
            }
        }

        /// <summary>
        /// Calls the <see cref="BaseCustomizationPoint{TModifier}.Modifier()"/> and validates its output before changing the original values.
        /// </summary>
        /// <param name="context"><see cref="Context"/> provided by WING.</param>
        /// <param name="data"><see cref="CustomizationContextData"/> provided by WING.</param>
        public void Modify(Context context, CustomizationContextData data)
        {
            if (this.IsNullModifier)
            {
                ModifierTrace.Tracer.WriteVerbose("{0} No customizations applied", this.TracingPrefix);
                return;
            }

            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            FarmSetsContext userFarmSets;
            DeviceInfo userDevice;
            AccessConditions userAccessConditions;

            try
            {
                // The modifier hands back all three values through out parameters.
                this.Modifier.Modify(out userFarmSets, out userDevice, out userAccessConditions, data);
            }
            catch (Exception e)
            {
                // The second argument is true exactly when the exception will be rethrown as a
                // UserCodeException.
                ModifiersLogger.LogExceptionThrownInCustomizationCode(e, !this.Modifier.ReturnOriginalValueOnFailure);
                if (this.Modifier.ReturnOriginalValueOnFailure)
                {
                    Tracer.WriteWarning("{0} Customization thrown an exception. Using original values. Exception was {1}", this.TracingPrefix, e);
                    return;
                }

                throw new UserCodeException(string.Format("{0} Exception thrown in user code", this.TracingPrefix), e);
            }

            // Only a missing farm list or device counts as a null result. Null access conditions
            // go on to the converter together with the current context's access conditions.
            if (userFarmSets?.Farms == null || userDevice == null)
            {
                ModifiersLogger.LogReturnedNullResult(this.CustomizationPointName);
                if (this.Modifier.ReturnOriginalValueOnFailure)
                {
                    Tracer.WriteWarning("{0} Customization returned null. Reverting to original value.", this.TracingPrefix);
                    return;
                }

                var message = $"{this.TracingPrefix} Customization returned null.";
                Tracer.WriteError(message);
                throw new ValidationException(message);
            }

            // Validation and both conversions run before anything is written. If one of them
            // throws, context and data keep their original values.
            try
            {
                var removedServers = this.ValidateFarmsAndExtractFilteredOutServers(userFarmSets);
                var convertedAccessConditions = ContractConverter.ConvertFromContract(userAccessConditions, context.AccessConditions);
                var convertedDeviceInfo = ContractConverter.ConvertFromContract(userDevice);

                Tracer.WriteVerbose("{0} Access Conditions before: {1}", this.TracingPrefix, context.AccessConditions);
                data.AccessConditions = userAccessConditions;
                context.AccessConditions = convertedAccessConditions;
                Tracer.WriteVerbose("{0} Access Conditions after: {1}", this.TracingPrefix, convertedAccessConditions);

                Tracer.WriteVerbose("{0} Device Info before: {1}", this.TracingPrefix, context.ClientDeviceInfo);
                data.DeviceInfo = userDevice;
                context.ClientDeviceInfo = convertedDeviceInfo;
                Tracer.WriteVerbose("{0} Device Info after: {1}", this.TracingPrefix, convertedDeviceInfo);

                // The verbose trace shows the data's farm sets before they are replaced with the
                // result of ContractConverter.Clone.
                Tracer.WriteVerbose("{0} Farms before:\n {1}", this.TracingPrefix, data.FarmSetsContext);
                data.FarmSetsContext = ContractConverter.Clone(userFarmSets);
                Tracer.WriteVerbose("{0} Farms after:\n {1}", this.TracingPrefix, userFarmSets);

                data.SetFilteredOutServers(removedServers);
                if (Tracer.TraceVerbose)
                {
                    if (removedServers != null)
                    {
                        var sb = new System.Text.StringBuilder();
                        foreach (var farmServers in removedServers)
                        {
                            sb.AppendFormat("  farm: {0}, servers to ignore: {1}", farmServers.Key, farmServers.Value.ToArrayString(","));
                        }

                        Tracer.WriteVerbose("{0} Filtering out farm servers:\n {1}", this.TracingPrefix, sb.ToString());
                    }
                    else
                    {
                        Tracer.WriteVerbose("{0} No farm servers filtered.", this.TracingPrefix);
                    }
                }
            }
            catch (Exception e)
            {
                // When the modifier does not ask to keep original values, a ConversionException
                // from validation reaches the caller unchanged.
                if (!this.Modifier.ReturnOriginalValueOnFailure)
                {
                    throw;
                }

                Tracer.WriteWarning("{0} Could not reconstruct object from user data. Returning unmodified values. Exception was {1}.", this.TracingPrefix, e);
                return;
            }
        }

        /// <summary>
        /// Farm names are checked in Farms and in every primary and backup list of the equivalent
        /// farm sets. Server names are checked only for the farms in Farms.
        /// </summary>
        private Dictionary<string, List<string>> ValidateFarmsAndExtractFilteredOutServers(FarmSetsContext farmsSetsContext)
        {
            this.ValidateFarmNames(farmsSetsContext.Farms.Select(f => f.Name));

            if (farmsSetsContext.EquivalentFarmSets != null)
            {
                this.ValidateFarmNames(farmsSetsContext.EquivalentFarmSets.SelectMany(efs => efs.PrimaryFarms.Concat(efs.BackupFarms)));
            }

            var removedServers = this.ExtractRemovedServersWithVerification(farmsSetsContext.Farms);

            return removedServers;
        }

        /// <summary>
        /// Only farms that lost at least one server get an entry. When nothing was removed, the
        /// result is an empty dictionary, not null.
        /// </summary>
        private Dictionary<string, List<string>> ExtractRemovedServersWithVerification(List<Farm> farms)
        {
            Dictionary<string, List<string>> dictToReturn = new Dictionary<string, List<string>>();
            foreach (var farm in farms)
            {
                var removedServers = this.ValidateFarmServerNamesAndReturnRemovedServers(farm.Name, farm.Servers);
                if (removedServers.Any())
                {
                    dictToReturn[farm.Name] = removedServers;
                }
            }

            return dictToReturn;
        }

        private void ValidateFarmNames(IEnumerable<string> farmNames)
        {
            // A null name is rejected before ContainsKey is called, because ContainsKey would
            // throw on a null key.
            var invalidFarms = farmNames.Where(name => name == null || !this.configuredFarmsAndServers.ContainsKey(name)).ToList();
            if (invalidFarms.Any())
            {
                throw new ConversionException("The following farm names are not allowed: {0}. Allowed farm names: {1}", invalidFarms.ToArrayString(","), this.configuredFarmsAndServers.Keys.ToArrayString(","));
            }
        }

        private List<string> ValidateFarmServerNamesAndReturnRemovedServers(string farmName, IList<string> serverNames)
        {
            // ValidateFarmNames has already accepted this farm name, so the lookup normally
            // succeeds. With the empty-set fallback, every server name would count as not allowed.
            var configuredFarmServers = this.configuredFarmsAndServers.GetOrDefault(farmName) ?? new HashSet<string>();
            // Example: configured {A, B, C}, returned {A, D}. D is not configured, so the call
            // throws and lists A, B, C as the allowed names.
            var invalidFarmServers = serverNames.Except(configuredFarmServers).ToList();
            if (invalidFarmServers.Any())
            {
                throw new ConversionException("Farm '{0}': The following server names are not allowed: {1}. Allowed server names: {2}",
                    farmName,
                    invalidFarmServers.ToArrayString(","),
                    configuredFarmServers.ToArrayString(","));
            }

            // Example: configured {A, B, C}, returned {A, C}. Validation passes and the result is
            // [B]. Except yields distinct values, so duplicate names in the returned list have no
            // effect.
            return configuredFarmServers.Except(serverNames).ToList();
        }
    }
}
