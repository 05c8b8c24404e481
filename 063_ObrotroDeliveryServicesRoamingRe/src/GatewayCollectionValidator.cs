namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.Linq;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Properties;

    /// <summary>
    /// This class enforces the validation constraint that 
    /// Gateway names are unique
    /// </summary>
    public class GatewayCollectionValidator : ConfigurationValidatorBase
    {
        /// <summary>
        /// This method confirms that it supports validation of GatewayElementCollection type.
        /// </summary>
        /// <param name="type">Type to check.</param>
        /// <returns>Should return true only if the type provided is of a GatewayElementCollection type.</returns>
        public override bool CanValidate(Type type)
        {
            // IsAssignableFrom also accepts types derived from GatewayElementCollection.
            var canValidate = typeof (GatewayElementCollection).IsAssignableFrom(type);
            return canValidate;
        }

        /// <summary>
        /// This method validates the object of type GatewayElementCollection
        /// to ensure gateway names are unique
        /// </summary>
        /// <param name="value">value to validate.</param>
        public override void Validate(object value)
        {
            //Debugging aid
            Trace.WriteLine(string.Format("Validating GatewayElementSection: {0}", value));
            // The as cast yields null for any other type. The next check treats that, like an
            // empty collection, as nothing to validate.
            var gwCollection = value as GatewayElementCollection;

            if (gwCollection == null || gwCollection.Count == 0)
            {
                return;
            }

            //Fail on duplicate gateway names.
            var duplicateNames = gwCollection.Entries()
                .Select(app => app.Name).Duplicates().ToArray();

            // Any name reported by Duplicates fails the whole gateways element. The error is
            // traced first and then thrown as ConfigurationErrorsException, with the repeated
            // names joined by commas in the message.
            if (duplicateNames.Length != 0)
            {
                var msg = string.Format(Resources.GatewayCollectionValidator_Error_DuplicateEntriesFoundForGateways, duplicateNames.ToArrayString(","));
                Trace.TraceError(msg);

                throw new ConfigurationErrorsException(msg);
            }
        }
    }
}
