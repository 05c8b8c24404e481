/*
 * Holds the results of validating a NetScaler configuration import, and the serializable document
 * of gateways that is imported. DocumentValidation carries a message and a severity.
 * DocumentValidationGateway adds the suggested callback URL and its verification outcome. Its
 * three subclasses describe a source that matches several roaming gateways, a target to add, and a
 * source that replaces a target. Document.Validate runs each gateway's own validation into one
 * shared dictionary, and Clone copies each gateway through Gateway.Clone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration
{
    /// <summary>
    /// Reports one import source gateway that matches several roaming gateways; it is the only
    /// result type here raised as a Warning, while the others keep the base default of Message.
    /// </summary>
    public class DocumentValidationMultipleMatches : DocumentValidationGateway
    {
        public Gateway ImportSource { get; set; }
        public List<RoamingGateway> ImportTargets { get; set; }

        public DocumentValidationMultipleMatches(string message, Gateway importSource, List<RoamingGateway> importTargets, string suggestedCallbackUrl, bool callbackUrlVerified, CallbackLookupResult callbackResult) 
            : base(message, suggestedCallbackUrl, callbackUrlVerified, callbackResult, DocumentValidationSeverity.Warning)
        {
            ImportSource = importSource;
            ImportTargets = importTargets;
        }
    }

    public class DocumentValidationAdd : DocumentValidationGateway
    {
        public RoamingGateway ImportTarget { get; set; }

        public DocumentValidationAdd(string message, RoamingGateway importTarget, string suggestedCallbackUrl, bool callbackUrlVerified, CallbackLookupResult callbackResult)
            : base(message, suggestedCallbackUrl, callbackUrlVerified, callbackResult)
        {
            ImportTarget = importTarget;
        }
    }

    public class DocumentValidationReplacement : DocumentValidationGateway
    {
        public Gateway ImportSource { get; set; }
        public RoamingGateway ImportTarget { get; set; }

        public DocumentValidationReplacement(string message, Gateway importSource, RoamingGateway importTarget, string suggestedCallbackUrl, bool callbackUrlVerified, CallbackLookupResult callbackResult)
            : base(message, suggestedCallbackUrl, callbackUrlVerified, callbackResult)
        {
            ImportSource = importSource;
            ImportTarget = importTarget;
        }
    }

    public class DocumentValidationGateway : DocumentValidation
    {
        public string CallbackUrl { get; set; }
        public bool CallbackUrlVerified { get; set; }
        public CallbackLookupResult CallbackVerificationResult { get; set; }

        /// <summary>
        /// Stores the suggested callback URL as CallbackUrl, along with whether it was verified and
        /// the lookup result; severity defaults to Message unless a subclass passes another.
        /// </summary>
        public DocumentValidationGateway(string message, string suggestedCallbackUrl, bool callbackUrlVerified, CallbackLookupResult callbackResult, DocumentValidationSeverity severity = DocumentValidationSeverity.Message) : base(message, severity)
        {
            CallbackUrl = suggestedCallbackUrl;
            CallbackUrlVerified = callbackUrlVerified;
            CallbackVerificationResult = callbackResult;
        }
    }

    public class DocumentValidation
    {
        public string Message { get; set; }
        public DocumentValidationSeverity Severity { get; set; }
        /// <summary>
        /// No constructor sets Data, so it stays null until a caller assigns it.
        /// </summary>
        public object Data { get; set; }

        public DocumentValidation(string message, DocumentValidationSeverity severity = DocumentValidationSeverity.Message)
        {
            Message = message;
            Severity = severity;
        }
    }

    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute()]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
    public class Document
    {
        
        /// <summary>
        /// Serialized under the name "gateways"; it may be null, which Validate treats as no
        /// gateways and Clone keeps as null.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Name="gateways")]
        public Gateway[] Gateways;
        
        /// <summary>
        /// Validates this instance of a NetScaler Configuration Document
        /// </summary>
        /// <param name="invalidFields">A dictionary of invalid fields with their attempted value. Entries will be added to this list.</param>
        /// <returns>true if there are no invalid items (i.e. empty)</returns>
        public bool Validate(Dictionary<string, string> invalidFields)
        {
            if (Gateways != null)
            {
                for (var i = 0; i < Gateways.Length; i++)
                {
                    // Positions are 1-based, so the second gateway reports its fields under keys
                    // such as "Gateway (2) address".
                    Gateways[i].Validate(invalidFields, i + 1);
                }
            }

            // The result checks the whole dictionary, so entries left over from earlier calls make
            // it false. Because Gateway.Validate uses Dictionary.Add, reusing a dictionary that
            // already holds one of a gateway's keys throws ArgumentException, so pass a fresh,
            // empty one.
            return !invalidFields.Any();
        }

        /// <summary>
        /// Clones this document into a new instance
        /// </summary>
        /// <returns>The new document instance</returns>
        public Document Clone()
        {
            // Each gateway is copied through Gateway.Clone into a new array; a null array stays
            // null.
            var gw = Gateways != null ? Gateways.Select(gateway => gateway.Clone()).ToArray() : null;

            return new Document
                       {
                           Gateways = gw
                       };
        }
    }
}
