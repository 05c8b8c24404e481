/*
 * Runs a subclass's Execute to produce an XML document describing a forms response, and gives
 * Execute the helpers it needs. Render first stores the caller's values in a case-insensitive
 * dictionary, sets the localiser and localises any messages. It then runs Execute, which appends
 * markup to a private buffer through Write, WriteLiteral and WriteAttribute. Finally it takes the
 * buffer text, clears the buffer and parses the text as XML. The scripting helpers read those
 * stored values, localise keys, XML-escape the results and pass them to the Requirements
 * renderers, which return markup strings for Execute to write. Render replaces the buffer, values,
 * localiser and messages on each call, so calls on one instance must not overlap.
 */
namespace Obrotro.DeliveryServices.Authentication.Forms.Template
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using Obrotro.DeliveryServices.Authentication.Forms.Template.AuthenticateResponse;
    using Obrotro.DeliveryServices.Authentication.Forms.Template.Diagnostics;
    using Obrotro.DeliveryServices.Authentication.Forms.Template.Properties;
    using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
    using global::System.Reflection;
    using global::System.Runtime.CompilerServices;
    using global::System.Security;
    using global::System.Security.Policy;
    using global::Obrotro.DeliveryServices.Localisation.Interfaces;
    using global::Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
    using global::Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input;
    using Button = Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input.Button;
    using LabelType = global::Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label.LabelType;

    public abstract class FormsTemplateBase
    {
        /// <summary>
        /// Status strings a template can pass as the status argument of ControlHeaders.
        /// </summary>
        public const string StatusSuccess = "success";
        public const string StatusErrorProtocolVersionUnknown = "error-protocol-version-unknown";
        public const string StatusErrorProtocolVersionUnsupported = "error-protocol-version-unsupported";
        public const string StatusErrorServiceUnavailable = "error-service-unavailable";
        public const string StatusErrorInternalFailure = "error-internal-failure";
        public const string StatusErrorParamsNotExpected = "error-params-not-expected";
        public const string StatusErrorLogonPointUnknown = "error-logon-point-unknown";
        public const string StatusErrorSessionIdInvalid = "error-sessionid-invalid";
        public const string StatusErrorSessionIdExpired = "error-sessionid-expired";
        public const string StatusErrorStateContextInvalid = "error-state-context-invalid";

        /// <summary>
        /// Result strings for the result argument of ControlHeaders; ResultSuccess has the same
        /// text as StatusSuccess.
        /// </summary>
        public const string ResultMoreInfo = "more-info";
        public const string ResultFail = "fail";
        public const string ResultSuccess = "success";
        public const string ResultCancelled = "cancelled";
        public const string ResultUpdateCredentials = "update-credentials";

        /// <summary>
        /// These detached nodes of a private XmlDocument serve only as escapers. Every escape call
        /// on this instance reuses them.
        /// </summary>
        private readonly XmlAttribute xmlAttribute;
        private readonly XmlElement xmlElement;

        protected FormsTemplateBase()
        {
            // The buffer lives for the whole instance. Render empties it after each successful
            // parse.
            this.Buffer = new StringBuilder();
            var document = new XmlDocument();
            this.xmlAttribute = document.CreateAttribute("attr");
            this.xmlElement = document.CreateElement("el");
        }

        /// <summary>
        /// Hidden from designers by Browsable(false). Only Write and WriteLiteral append to it, and
        /// only Render reads it.
        /// </summary>
        [Browsable(false)]
        private StringBuilder Buffer {get; set;} 
        
        /// <summary>
        /// Must write one complete XML document, with a single root, through the Write methods.
        /// Render calls it after the values, localiser and messages are in place.
        /// </summary>
        public abstract void Execute();

        protected void Write(object value)
        {
            // Write adds no encoding: values are appended as given. Text that may hold XML special
            // characters must arrive already escaped, for example from GetTextValue or
            // GetAttributeValue.
            WriteLiteral(value);
        }

        protected void WriteLiteral(object value)
        {
            // A null value is dropped. Any other value is appended through its ToString.
            if (value != null)
            {
                this.Buffer.Append(value);
            }
        }

        /// <summary>
        /// Writes one attribute made of a prefix (such as ' checked="'), a list of parts, and a
        /// suffix (such as '"'). Each part carries its own separator text, its value and a flag for
        /// literal writing. The integer positions in the tuples are never read. For example, with
        /// the name "checked" and the single value true, the output is ' checked="checked"'.
        /// </summary>
        protected virtual void WriteAttribute(string name, Tuple<string, int> prefix, Tuple<string, int> suffix, params Tuple<Tuple<string, int>, Tuple<object, int>, bool>[] values)
        {
            // With no parts at all, the prefix and suffix are still written back to back, for
            // example ' class=""'.
            if (values.Length == 0)
            {
                WriteLiteral(prefix.Item1);
                WriteLiteral(suffix.Item1);
                return;
            }

            var first = true;
            var wroteSomething = false;

            foreach (var thing in values)
            {
                var value = thing.Item2;
                bool? boolValue = null;
                // Boolean parts are tracked separately, so that true can stand for the attribute
                // name and false can suppress the part.
                if (value.Item1 is bool)
                {
                    boolValue = (bool)value.Item1;
                }

                // Null parts and false parts are skipped entirely and consume no separator.
                if (value.Item1 != null && (!boolValue.HasValue || boolValue.Value))
                {
                    var attrValue = value.Item1 as string ?? value.Item1.ToString();
                    if (boolValue.HasValue)
                    {
                        // A true boolean writes the attribute's own name as its value, giving
                        // forms such as selected="selected".
                        attrValue = name;
                    }

                    // The first part actually written opens with the prefix. Each later part opens
                    // with its own separator, so skipped parts leave no stray separators. For
                    // example, null, "a", "b" with separator " " writes prefix, a, " b".
                    if (first)
                    {
                        WriteLiteral(prefix.Item1);
                        first = false;
                    }
                    else
                    {
                        WriteLiteral(thing.Item1.Item1);
                    }

                    // Both branches end in WriteLiteral, because Write only forwards there.
                    if (thing.Item3)
                    {
                        WriteLiteral(attrValue);
                    }
                    else
                    {
                        Write(attrValue);
                    }

                    wroteSomething = true;
                }
            }

            // If every part was null or false, neither prefix nor suffix was written, so the
            // attribute disappears from the output.
            if (wroteSomething)
            {
                WriteLiteral(suffix.Item1);
            }
        }

        /// <summary>
        /// Render sets this field before localising messages. GetLocalisedTextValue and
        /// GetLocalisedFormattedValue fall back to the raw key when it is null, but
        /// LocaliseDictionaryKeys does not check for null.
        /// </summary>
        public ILocaliser Localiser { get; set;} 

        /// <summary>
        /// Maps image keys to the strings that image labels render. FormsTemplateFactory assigns
        /// it, and GetImage returns an empty string for any key not found here.
        /// </summary>
        public IDictionary<string, string> Images { get; set; }

        public XmlDocument Render(
            object model,
            ILocaliser localiser,
            IEnumerable<FormsMessage> messages)
        {
            // Only anonymous-type models are turned into values. A null model, or one of any other
            // type, renders with an empty value set.
            if (model != null && IsAnonymousType(model.GetType()))
            {
                return Render(BuildValuesFromAnonymousType(model), localiser, messages);
            }

            return Render(null, localiser, messages);
        }

        /// <summary>
        /// The order matters. The localiser is needed before messages are localised, and values and
        /// messages are both needed before Execute reads them.
        /// </summary>
        public XmlDocument Render(
            IDictionary<string, object> renderValues,
            ILocaliser localiser,
            IEnumerable<FormsMessage> messages)
        {
            this.Localiser = localiser;

            // Values from the previous Render are discarded first. Keys that differ only by case,
            // such as "Name" and "name", make the Add below throw ArgumentException because of the
            // case-insensitive comparer.
            this.internalValues.Clear();

            if (renderValues != null && renderValues.Count > 0)
            {
                foreach (var key in renderValues.Keys)
                {
                    this.internalValues.Add(key, renderValues[key]);
                }
            }

            // Runs before Execute, so the message helpers see text that is already localised and
            // escaped.
            LocaliseMessages(messages);

            Execute();
            var generatedXml = this.Buffer.ToString();
            // The buffer is cleared before parsing, so it is already empty for the next Render
            // even if parsing fails.
            this.Buffer.Clear();

            var xmlDocument = new XmlDocument();

            try
            {
                // LoadXml rejects text that is not well formed, including text with no root
                // element or more than one.
                xmlDocument.LoadXml(generatedXml);
            }
            catch (XmlException ex)
            {
                // The raw output is both logged and embedded in the TemplateException message,
                // with the XmlException kept as the inner exception.
                LogHelper.LogTemplateGeneratedInvalidXmlError(generatedXml, ex);
                throw new TemplateException(string.Format(Resources.InvalidXmlGeneratedFormat, ex.Message, generatedXml), ex);
            }

            return xmlDocument;
        }

        /// <summary>
        /// Returns an empty string when no messages were supplied and null when none match the
        /// type. Either way, writing the result adds nothing, because WriteLiteral drops null and
        /// an empty string appends nothing.
        /// </summary>
        private string RenderMessages(LabelType requiredType)
        {
            if (InternalMessages == null)
            {
                return string.Empty;
            }

            var messages = InternalMessages.Where(MessageIsOfType(requiredType)).ToList();
            if (messages.Count == 0)
            {
                return null;
            }

            var sb = new StringBuilder();
            messages.ForEach(RenderMessage(sb));
            return sb.ToString();
        }

        /// <summary>
        /// Overwrites Message on the caller's own FormsMessage objects. The sequence is copied to a
        /// list so it is enumerated only once.
        /// </summary>
        private void LocaliseMessages(IEnumerable<FormsMessage> messages)
        {
            if (messages == null)
            {
                // A null sequence is kept as null, so RenderMessages can tell "no messages
                // supplied" apart from "none of this type".
                this.InternalMessages = null;
                return;
            }

            var newMessages = new List<FormsMessage>();
            foreach (var msg in messages)
            {
                // The localisation key becomes escaped localised text. An empty key leaves Message
                // null.
                msg.Message = GetLocalisedTextValue(msg.LocalisationKey);
                newMessages.Add(msg);
            }

            this.InternalMessages = newMessages;
        }

        private static Action<FormsMessage> RenderMessage(StringBuilder sb)
        {
            return m => m.RenderMessageToBuffer(sb);
        }

        private static Func<FormsMessage, bool> MessageIsOfType(LabelType requiredType)
        {
            return m => m.MessageType == requiredType;
        }

        /// <summary>
        /// Setting InnerText and reading InnerXml lets XmlDocument decide which characters become
        /// entities in attribute form. Null and empty both give an empty string.
        /// </summary>
        private string XmlEscapeAttribute(string unescaped)
        {
            if (string.IsNullOrEmpty(unescaped))
            {
                return string.Empty;
            }

            this.xmlAttribute.InnerText = unescaped;
            return this.xmlAttribute.InnerXml;
        }

        /// <summary>
        /// Same technique as XmlEscapeAttribute, but element-content escaping is used.
        /// </summary>
        private string XmlEscapeElement(string unescaped)
        {
            if (string.IsNullOrEmpty(unescaped))
            {
                return string.Empty;
            }

            this.xmlElement.InnerText = unescaped;
            return this.xmlElement.InnerXml;
        }

        /// <summary>
        /// SecurityElement.Escape also escapes quotes and apostrophes, so the result fits in both
        /// element text and quoted attribute values.
        /// </summary>
        private static string XmlEscapeText(string unescaped)
        {
            // Escapes the XML special characters, e.g. "a<b" becomes "a&lt;b".
            return string.IsNullOrEmpty(unescaped) ? string.Empty : SecurityElement.Escape(unescaped);
        }

        /// <summary>
        /// Recognises anonymous types by three tests: the compiler-generated attribute, a name
        /// containing "AnonymousType", and a name starting with the C# "&lt;&gt;" or Visual Basic
        /// "VB$" prefix.
        /// </summary>
        private static bool IsAnonymousType(Type type)
        {
            if (type == null)
            {
                return false;
            }

            return Attribute.IsDefined(type, typeof(CompilerGeneratedAttribute), false)
                   && type.Name.Contains("AnonymousType")
                   && (type.Name.StartsWith("<>", StringComparison.OrdinalIgnoreCase)
                       || type.Name.StartsWith("VB$", StringComparison.OrdinalIgnoreCase))
                   && (type.Attributes & TypeAttributes.NotPublic) == 0;
        }

        /// <summary>
        /// Copies every instance property, public or not, into a dictionary keyed by property name.
        /// For example, new { UserName = "a", Show = true } gives UserName→"a" and Show→true.
        /// Property names in an anonymous type are distinct, so ToDictionary cannot collide.
        /// </summary>
        private static IDictionary<string, object> BuildValuesFromAnonymousType(object model)
        {
            return model
                .GetType()
                .GetProperties(
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty)
                .ToDictionary(property => property.Name, property => property.GetValue(model, null));
        }

        #region Scripting primitives

        /// <summary>
        /// Lookups use the case-insensitive comparer, so "username" finds a value stored as
        /// "UserName".
        /// </summary>
        protected bool ContainsValue(string valueName)
        {
            return this.internalValues != null && this.internalValues.ContainsKey(valueName);
        }

        protected object GetObject(string valueName)
        {
            // Returns null both for a missing name and for a stored null.
            return !ContainsValue(valueName) ? null : this.internalValues[valueName];
        }

        protected string GetValue(string valueName)
        {
            // Unlike GetTextValue, this calls ToString on the stored value directly, so the value
            // must not be null when the name is present.
            return !ContainsValue(valueName) ? string.Empty : this.internalValues[valueName].ToString();
        }

        protected bool ControlValue(string valueName)
        {
            // A missing name gives false. A present value must be a boxed bool, or the unboxing
            // cast throws.
            return ContainsValue(valueName) && ((bool)this.internalValues[valueName]);
        }

        protected string GetAttributeValue(string valueName)
        {
            // Escapes the value for use inside an attribute. The stored value must not be null.
            return !ContainsValue(valueName) ? string.Empty : XmlEscapeAttribute(this.internalValues[valueName].ToString());
        }

        protected string GetElementValue(string valueName)
        {
            return !ContainsValue(valueName) ? string.Empty : XmlEscapeElement(this.internalValues[valueName].ToString());
        }

        /// <summary>
        /// The only value reader that turns a stored null into an empty string instead of throwing.
        /// </summary>
        protected string GetTextValue(string valueName)
        {
            if (!ContainsValue(valueName))
            {
                return string.Empty;
            }

            var value = this.internalValues[valueName];
            return value != null ? XmlEscapeText(value.ToString()) : string.Empty;
        }

        /// <summary>
        /// Returns null for a null or empty key. Without a localiser, the key itself is escaped and
        /// used as the text.
        /// </summary>
        protected string GetLocalisedTextValue(string valueName)
        {
            if (string.IsNullOrEmpty(valueName))
            {
                return null;
            }

            var formattedText = this.Localiser == null ? valueName : this.Localiser.GetString(valueName);
            return XmlEscapeText(formattedText);
        }

        /// <summary>
        /// The parameters go to the localiser only. Without one, the format name is returned
        /// escaped and unformatted.
        /// </summary>
        protected string GetLocalisedFormattedValue(string formatName, params object[] parameters)
        {
            if (string.IsNullOrEmpty(formatName))
            {
                return null;
            }

            var formattedText = this.Localiser == null ? formatName : this.Localiser.GetString(formatName, parameters);
            return XmlEscapeText(formattedText);
        }

        /// <summary>
        /// Localises only the keys; the values pass through unchanged. The localiser must be set
        /// here. Two keys that localise to the same text make Add throw ArgumentException.
        /// </summary>
        protected Dictionary<string, T> LocaliseDictionaryKeys<T>(IDictionary<string, T> toLocalise)
        {
            if (toLocalise == null)
            {
                return null;
            }

            var localised = new Dictionary<string, T>(toLocalise.Count);
            foreach (var keyValuePair in toLocalise)
            {
                localised.Add(this.Localiser.GetString(keyValuePair.Key, null), keyValuePair.Value);
            }

            return localised;
        }
        #endregion

        /// <summary>
        /// Compares keys case-insensitively under the invariant culture. Render refills it on each
        /// call.
        /// </summary>
        private readonly IDictionary<string, object> internalValues = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// The status, result and state context are passed through as given. The log message key is
        /// localised only when it is not empty, and null is sent otherwise.
        /// </summary>
        protected string ControlHeaders(string status, string result, string stateContext = null, string logMessageKey = null)
        {
            return ControlHeader.Render(
                status,
                result,
                stateContext,
                string.IsNullOrEmpty(logMessageKey) ? null : GetLocalisedTextValue(logMessageKey));
        }

        #region Requirements

        #region Scripting

        protected string Credential(string credentialType, string id = null, string saveId = null)
        {
            // Passes the arguments straight through, with no localisation or escaping.
            return Requirements.Credential.Render(credentialType, id, saveId);
        }

        protected string WebViewCredential(string startUrl, string postData = null, string id = null, string saveId = null)
        {
            return Requirements.WebViewCredential.Render(startUrl, postData, id, saveId);
        }

        protected string TextLabel(string labelKey, LabelType labelType = LabelType.plain)
        {
            // A null key gives null label text. Any other key goes through GetLocalisedTextValue,
            // so an empty key also gives null.
            return Requirements.Label.Render(labelKey == null ? null : GetLocalisedTextValue(labelKey), labelType, null);
        }

        protected string ImageLabel(string imageKey)
        {
            if (string.IsNullOrEmpty(imageKey)) {
            // An empty key also throws ArgumentNullException here, whereas Image returns null for
            // the same input.
            throw new ArgumentNullException("imageKey");
            }

            // An image key missing from Images renders an empty image value, not an error.
            return Requirements.Label.Render(GetImage(imageKey), LabelType.image, null);
        }       

        protected string InputButton(string buttonKey, string assistiveTextKey = null)
        {
            return Requirements.Input.Button.Render(
                buttonKey == null ? null : GetLocalisedTextValue(buttonKey),
                assistiveTextKey == null ? null : GetLocalisedTextValue(assistiveTextKey));
        }

        protected string InputComboBox(string displayItemsValueName, string initialSelectionValueName = null, string assistiveTextKey = null)
        {
            // The display items must be stored as IDictionary<string,string>. Their keys are
            // localised and their values kept. The initial selection is the escaped text of
            // another stored value.
            return Requirements.Input.ComboBox.Render(
                LocaliseDictionaryKeys(GetSelectOneDisplayValuesFromValueName(displayItemsValueName)),
                GetSelectOneInitialSelectionFromValueName(initialSelectionValueName),
                assistiveTextKey == null ? null : GetLocalisedTextValue(assistiveTextKey));
        }

        protected string InputRadioButton(string displayItemsValueName, string initialSelectionValueName = null, string assistiveTextKey = null)
        {
            return Requirements.Input.RadioButton.Render(
                LocaliseDictionaryKeys(GetSelectOneDisplayValuesFromValueName(displayItemsValueName)),
                GetSelectOneInitialSelectionFromValueName(initialSelectionValueName),
                assistiveTextKey == null ? null : GetLocalisedTextValue(assistiveTextKey));
        }

        protected string InputMultiComboBox(
            string displayItemsValueName,
            string assistiveTextKey = null)
        {
            // The display items must be stored as IDictionary<string, Tuple<string, bool?>>. Only
            // the keys are localised.
            return MultiComboBox.Render(
                LocaliseDictionaryKeys(GetSelectManyDisplayValuesFromValueName(displayItemsValueName)),
                assistiveTextKey == null ? null : GetLocalisedTextValue(assistiveTextKey));
        }

        protected string InputCheckBox(
            bool? initiallyChecked = null,
            string assistiveTextKey = null)
        {
            return CheckBox.Render(
                initiallyChecked,
                assistiveTextKey == null ? null : GetLocalisedTextValue(assistiveTextKey));
        }

        protected string InputTextBox(
            string assistiveTextKey = null,
            string initialValueName = null,
            string constraint = @".+",
            bool? secret = null,
            bool? readOnly = null)
        {
            // A null assistive key becomes null through GetLocalisedTextValue. The default
            // constraint ".+" is a regular expression requiring at least one character, and it is
            // passed on unescaped.
            return TextBox.Render(
                GetLocalisedTextValue(assistiveTextKey),
                string.IsNullOrEmpty(initialValueName) ? null : GetTextValue(initialValueName),
                constraint,
                secret,
                readOnly);
        }
        #endregion

        #region General

        protected string Textbox(
            string type,
            string id = null,
            string saveId = null,
            string assistiveTextKey = null,
            string labelKey = null,
            LabelType labelType = LabelType.plain,
            string initialValueName = null,
            string constraint = @".+",
            bool? secret = null,
            bool? readOnly = null)
        {
            // Shared by the typed text-box helpers below. The type argument names the credential
            // kind, and null label or assistive keys become null.
            return TextBoxRequirement.Render(
                id,
                saveId,
                type,
                GetLocalisedTextValue(labelKey),
                labelType,
                GetLocalisedTextValue(assistiveTextKey),
                string.IsNullOrEmpty(initialValueName) ? null : GetTextValue(initialValueName),
                constraint,
                secret,
                readOnly);
        }

        protected string PasswordTextBox(
            string id = null,
            string saveId = null,
            string assistiveTextKey = null,
            string labelKey = null,
            LabelType labelType = LabelType.plain,
            string initialValueName = null,
            string constraint = @".+",
            bool? readOnly = false)
        {
            // Passes true for secret. Its readOnly default is false, where the other text boxes
            // default to null.
            return Textbox(
                CredentialType.Password,
                id,
                saveId,
                assistiveTextKey,
                labelKey,
                labelType,
                initialValueName,
                constraint,
                true,
                readOnly);
        }

        protected string UsernameTextBox(
            string id = null,
            string saveId = null,
            string assistiveTextKey = null,
            string labelKey = null,
            LabelType labelType = LabelType.plain,
            string initialValueName = null,
            string constraint = @".+",
            bool? secret = null,
            bool? readOnly = null)
        {
            // Passes the caller's secret value through, so a username box is not secret unless
            // asked.
            return Textbox(
                CredentialType.Username,
                id,
                saveId,
                assistiveTextKey,
                labelKey,
                labelType,
                initialValueName,
                constraint,
                secret,
                readOnly);
        }

        protected string NewPasswordTextBox(
            string id = null,
            string saveId = null,
            string assistiveTextKey = null,
            string labelKey = null,
            LabelType labelType = LabelType.plain,
            string initialValueName = null,
            string constraint = @".+",
            bool? secret = null,
            bool? readOnly = null)
        {
            // Passes true for secret, as PasswordTextBox does.
            return Textbox(
                CredentialType.NewPassword,
                id,
                saveId,
                assistiveTextKey,
                labelKey,
                labelType,
                initialValueName,
                constraint,
                true,
                readOnly);
        }

        protected string PasscodeTextBox(
            string id = null,
            string assistiveTextKey = null,
            string labelKey = null,
            LabelType labelType = LabelType.plain,
            string constraint = @".+")
        {
            // No save id and no initial value are sent. secret is always true, and readOnly keeps
            // Textbox's default of null.
            return Textbox(
                CredentialType.Passcode,
                id,
                null,
                assistiveTextKey,
                labelKey,
                labelType,
                null,
                constraint,
                true);
        }

        #endregion

        #region Scripting API

        /// <summary>
        /// Writes an image requirement to the response document.
        /// </summary>
        /// <param name="imageKey">Identifies the image to display.</param>
        /// <returns>Macro markup of a fully defined image requirement.</returns>
        protected string Image(string imageKey)
        {
            // Unlike ImageLabel, a null or empty key yields null, which writes nothing, instead of
            // throwing.
            return string.IsNullOrEmpty(imageKey)
                ? null
                : LabelRequirement.Render(
                    GetImage(imageKey),
                    LabelType.image);
        }

        /// <summary>
        /// Writes a text requirement to the response document.
        /// </summary>
        /// <param name="textKey">Localisation key for the text to display.</param>
        /// <returns>Macro markup of a fully defined text requirement.</returns>
        protected string Text(string textKey)
        {
            // A null or empty key gives a label with null text.
            return LabelRequirement.Render(
                GetLocalisedTextValue(textKey),
                LabelType.plain);
        }

        /// <summary>
        /// Writes a text requirement to the response document.
        /// </summary>
        /// <param name="textKey">Localisation key for the text to display.</param>
        /// <returns>Macro markup of a fully defined text requirement.</returns>
        [Obsolete("Use the Text method instead.")]
        protected string PlainText(string textKey)
        {
            return Text(textKey);
        }

        /// <summary>
        /// Writes a heading text requirement to the response document.
        /// </summary>
        /// <param name="headingKey">Localisation key for the text to display.</param>
        /// <returns>Macro markup of a fully defined heading requirement.</returns>
        protected string Heading(string headingKey)
        {
            return LabelRequirement.Render(GetLocalisedTextValue(headingKey), LabelType.heading);
        }

        /// <summary>
        /// Writes an informational message text requirement to the response document.
        /// </summary>
        /// <param name="informationKey">Localisation key for the text to display.</param>
        /// <returns>Macro markup of a fully defined informational message requirement.</returns>
        protected string Information(string informationKey)
        {
            return LabelRequirement.Render(GetLocalisedTextValue(informationKey), LabelType.information);
        }

        /// <summary>
        /// Writes a warning message text requirement to the response document.
        /// </summary>
        /// <param name="warningKey">Localisation key for the text to display.</param>
        /// <returns>Macro markup of a fully defined warning message requirement.</returns>
        protected string Warning(string warningKey)
        {
            return LabelRequirement.Render(GetLocalisedTextValue(warningKey), LabelType.warning);
        }

        /// <summary>
        /// Writes an error message text requirement to the response document.
        /// </summary>
        /// <param name="errorKey">Localisation key for the text to display.</param>
        /// <returns>Macro markup of a fully defined error message requirement.</returns>
        protected string Error(string errorKey)
        {
            return LabelRequirement.Render(GetLocalisedTextValue(errorKey), LabelType.error);
        }

        /// <summary>
        /// Writes a confirmation message text requirement to the response document.
        /// </summary>
        /// <param name="confirmationKey">Localisation key for the text to display.</param>
        /// <returns>Macro markup of a fully defined confirmation message requirement.</returns>
        protected string Confirmation(string confirmationKey)
        {
            return LabelRequirement.Render(GetLocalisedTextValue(confirmationKey), LabelType.confirmation);
        }

        /// <summary>
        /// Render replaces this on every call through LocaliseMessages. A null value means no
        /// messages were supplied.
        /// </summary>
        protected IEnumerable<FormsMessage> InternalMessages { get; set; }

        /// <summary>
        /// Writes a text requirement for all internal plain-text messages.
        /// </summary>
        /// <returns>Macro markup of a fully defined text requirement.</returns>
        protected string PlainMessages()
        {
            // Each of these message helpers filters InternalMessages by one label type and joins
            // what each matching message renders.
            return RenderMessages(LabelType.plain);
        }

        /// <summary>
        /// Writes a text requirement for all internal information messages.
        /// </summary>
        /// <returns>Macro markup of a fully defined text requirement.</returns>
        protected string InfoMessages()
        {
            return RenderMessages(LabelType.information);
        }

        /// <summary>
        /// Writes a text requirement for all internal warning messages.
        /// </summary>
        /// <returns>Macro markup of a fully defined text requirement.</returns>
        protected string WarningMessages()
        {
            return RenderMessages(LabelType.warning);
        }

        /// <summary>
        /// Writes a text requirement for all internal error messages.
        /// </summary>
        /// <returns>Macro markup of a fully defined text requirement.</returns>
        protected string ErrorMessages()
        {
            return RenderMessages(LabelType.error);
        }

        /// <summary>
        /// Writes a text requirement for all internal confirmation messages.
        /// </summary>
        /// <returns>Macro markup of a fully defined text requirement.</returns>
        protected string ConfirmationMessages()
        {
            return RenderMessages(LabelType.confirmation);
        }

        protected string Button(
            string id,
            string buttonKey,
            string assistiveTextKey = null)
        {
            // The button key is localised even when null, and the result is then null. Only the
            // assistive key is checked for null first.
            return ButtonRequirement.Render(
                id,
                GetLocalisedTextValue(buttonKey),
                assistiveTextKey == null ? null : GetLocalisedTextValue(assistiveTextKey));
        }

        protected string SaveCredential(
            string id,
            string assistiveTextKey = null,
            string labelKey = null,
            LabelType labelType = LabelType.plain,
            bool? initiallyChecked = null)
        {
            // The label key goes through GetLocalisedTextValue, so a missing label key yields null
            // label text.
            return SaveCredentialRequirement.Render(
                id,
                GetLocalisedTextValue(labelKey),
                labelType,
                assistiveTextKey == null ? null : GetLocalisedTextValue(assistiveTextKey),
                initiallyChecked);
        }

        protected string DomainComboBox(
            string id,
            string displayItemsValueName,
            string initialSelectionValueName = null,
            string saveId = null,
            string assistiveTextKey = null,
            string labelKey = null,
            LabelType labelType = LabelType.plain)
        {
            // Unlike InputComboBox, the display-item keys are passed on without localisation.
            return DomainComboBoxRequirement.Render(
                id,
                GetSelectOneDisplayValuesFromValueName(displayItemsValueName),
                GetSelectOneInitialSelectionFromValueName(initialSelectionValueName),
                saveId,
                GetLocalisedTextValue(labelKey),
                labelType,
                assistiveTextKey == null ? null : GetLocalisedTextValue(assistiveTextKey));
        }

        protected string DomainTextBox(
            string id = null,
            string saveId = null,
            string assistiveTextKey = null,
            string labelKey = null,
            LabelType labelType = LabelType.plain,
            string initialValueName = null, 
            string constraint = @".+",
            bool? secret = null,
            bool? readOnly = null)
        {
            return Textbox(
                CredentialType.Domain,
                id,
                saveId,
                assistiveTextKey,
                labelKey,
                labelType,
                    initialValueName,
                constraint,
                secret,
                readOnly);
        }

        #endregion

        #region Small utility methods

        /// <summary>
        /// An empty name throws ArgumentNullException and an unknown name throws
        /// ArgumentOutOfRangeException. A stored value of another type fails the cast below.
        /// </summary>
        private IDictionary<string, string> GetSelectOneDisplayValuesFromValueName(string displayItemsValueName)
        {
            if (string.IsNullOrEmpty(displayItemsValueName))
            {
                throw new ArgumentNullException("displayItemsValueName");
            }

            if (!ContainsValue(displayItemsValueName))
            {
                throw new ArgumentOutOfRangeException("displayItemsValueName");
            }
            
            return (IDictionary<string, string>)this.internalValues[displayItemsValueName];
        }
        
        private IDictionary<string, Tuple<string, bool?>> GetSelectManyDisplayValuesFromValueName(string displayItemsValueName)
        {
            if (string.IsNullOrEmpty(displayItemsValueName))
            {
                throw new ArgumentNullException("displayItemsValueName");
            }

            if (!ContainsValue(displayItemsValueName))
            {
                throw new ArgumentOutOfRangeException("displayItemsValueName");
            }
            
            return (IDictionary<string, Tuple<string, bool?>>)this.internalValues[displayItemsValueName];
        }

        /// <summary>
        /// An empty name means no initial selection. Otherwise the stored value is returned
        /// escaped, and it is empty if absent.
        /// </summary>
        private string GetSelectOneInitialSelectionFromValueName(string initialSelectionValueName)
        {
            return string.IsNullOrEmpty(initialSelectionValueName) ? null : GetTextValue(initialSelectionValueName);
        }

        /// <summary>
        /// Returns an empty string when no image map is set or the key is absent.
        /// </summary>
        protected string GetImage(string imageFilename)
        {
            return (this.Images == null || !this.Images.ContainsKey(imageFilename))
                       ? string.Empty
                       : this.Images[imageFilename];
        }

        #endregion

        #endregion
    }
}
