namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.CustomizationPoints
{
    using System;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;

    /// <summary>
    /// Enumerations customization entry point.
    /// </summary>
    public class EnumerationCustomization : BaseCustomizationPoint<IEnumerationResultModifier>
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerationCustomization"/> class.
        /// </summary>
        /// <param name="modifier">The modifier.</param>
        public EnumerationCustomization(IEnumerationResultModifier modifier)
            : base(modifier, "EnumerationCustomization")
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Modifies the specified enumeration result.
        /// </summary>
        /// <param name="enumerationResult">The enumeration result.</param>
        /// <param name="data">The CustomizationContextData</param>
        /// <returns>
        /// The <see cref="enumerationResult"/> after it was customized.
        /// </returns>
        /// <exception cref="Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract.ValidationException">Thrown if the customized enumeration is invalid.</exception>
        public string Modify(string enumerationResult, CustomizationContextData data)
        {
            // ValidateEnumerationResponse runs only when RunExtendedValidation is on, since the
            // single-type Modify passes no basic validator.
            return
                this.Modify(
                    enumerationResult,
                    xml => this.Modifier.Modify(xml, data),
                    this.ValidateEnumerationResponse);
        }

        /// <summary>
        /// Modifies the specified enumeration result for Single App Mode.
        /// </summary>
        /// <param name="enumerationResult">The enumeration result.</param>
        /// <param name="data">The CustomizationContextData</param>
        /// <returns>
        /// The <see cref="enumerationResult"/> after it was customized.
        /// </returns>
        /// <exception cref="Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract.ValidationException">Thrown if the customized enumeration is invalid.</exception>
        public string ModifySingleResource(string enumerationResult, CustomizationContextData data)
        {
            // The single-app variant validates against ResourceDto instead of ResourcesDto, so a
            // full resource list is not accepted here.
            return this.Modify(enumerationResult, xml => this.Modifier.ModifySingleApp(xml, data), this.ValidateSingleAppEnumerationResponse);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates the enumeration response.
        /// </summary>
        /// <param name="enumerationResult">The enumeration result.</param>
        /// <exception cref="Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract.ValidationException">Thrown if the enumeration response is invalid.</exception>
        private void ValidateEnumerationResponse(string enumerationResult)
        {
            // Schema validation runs before parsing, so malformed XML fails here before
            // deserialization is attempted.
            VerificationHelper.ValidateXmlAgainstSchema(enumerationResult);

            var resources = XmlParser<ResourcesDto>.Parse(enumerationResult);

            this.FailIfNull(resources, "{0} Could not deserialize object", this.TracingPrefix);
            // FailIfAnyNull also fails when the Resources collection itself is null, which
            // protects the loop below.
            this.FailIfAnyNull(resources.Resources, "{0} Found null resource(s).", this.TracingPrefix);

            // Ids are compared case-insensitively, so "App1" and "app1" count as duplicates.
            var ids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var resource in resources.Resources)
            {
                var id = resource.GetId();
                this.FailIfNullOrEmpty(id, "{0} Invalid resource id: '{1}'.", this.TracingPrefix, id);
                this.FailIfNullOrEmpty(resource.GetResourceType(), "{0} Invalid resource type '{1}'.", this.TracingPrefix, resource.GetResourceType());
                // The check must come before Add; HashSet.Add would not throw on a duplicate, so
                // the duplicate would go unreported.
                this.FailIf(ids.Contains(id), "{0}duplicate resource id: '{1}'", this.TracingPrefix, id);
                ids.Add(id);
            }
        }

        /// <summary>
        /// Validates the enumeration response to make sure that only single
        /// resources are included.
        /// </summary>
        /// <param name="enumerationResult">The enumeration result.</param>
        /// <exception cref="Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract.ValidationException">Thrown if the enumeration response is invalid.</exception>
        private void ValidateSingleAppEnumerationResponse(string enumerationResult)
        {
            VerificationHelper.ValidateXmlAgainstSchema(enumerationResult);

            var singleResource = XmlParser<ResourceDto>.Parse(enumerationResult);

            this.FailIfNull(singleResource, "{0} Could not deserialize object", this.TracingPrefix);

            var id = singleResource.GetId();
            this.FailIfNullOrEmpty(id, "{0} Invalid resource id: '{1}'.", this.TracingPrefix, id);
            this.FailIfNullOrEmpty(singleResource.GetResourceType(), "{0} Invalid resource type '{1}'.", this.TracingPrefix, singleResource.GetResourceType());
        }

        #endregion
    }
}
