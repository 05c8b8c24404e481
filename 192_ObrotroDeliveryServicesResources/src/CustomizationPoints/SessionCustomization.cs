namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.CustomizationPoints
{
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
    using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;

    /// <summary>
    /// Customizes the session enumeration.
    /// </summary>
    public class SessionCustomization : BaseCustomizationPoint<ISessionListModifier>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SessionCustomization"/> class.
        /// </summary>
        /// <param name="modifier">The user implementation of <see cref="ISessionListModifier"/>.</param>
        public SessionCustomization(ISessionListModifier modifier)
            : base(modifier, "SessionList")
        {
        }

        /// <summary>
        /// Calls the <see cref="BaseCustomizationPoint{TModifier}.Modifier()"/> and validates its output before changing the original values.
        /// </summary>
        /// <param name="sessionEnumerationResult">The session enumeration result as XML.</param>
        /// <param name="data">Additional information for the customization.</param>
        /// <returns>The modified session enumeration result.</returns>
        public string Modify(string sessionEnumerationResult, CustomizationContextData data)
        {
            // Same pattern as launch: the modifier's XML is validated before it replaces the
            // session list.
            return this.Modify(sessionEnumerationResult, xml => this.Modifier.Modify(xml, data), this.Validate, false);
        }

        private void Validate(string enumerationResult)
        {
            // The schema check runs first, so deserialization only sees structurally valid XML.
            VerificationHelper.ValidateXmlAgainstSchema(enumerationResult);
            var deserialized = XmlParser<SessionStateDto>.Parse(enumerationResult);

            this.FailIfNull(deserialized, "{0} Could not deserialize object", this.TracingPrefix);
            // Null entries are rejected before the loop, which dereferences every session.
            this.FailIfAnyNull(deserialized.Sessions, "{0} Found null session(s).", this.TracingPrefix);
            foreach (var session in deserialized.Sessions)
            {
                // Each session needs a non-empty id and initial app. An empty id is echoed in the
                // message as ''.
                FailIfNullOrEmpty(session.Id, "{0} Invalid session id: '{1}'.", this.TracingPrefix, session.Id);
                FailIfNullOrEmpty(session.InitialApp, "{0} No initial app set for session '{1}'", this.TracingPrefix, session.Id);
            }
        }
    }
}
