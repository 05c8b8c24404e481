using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI
{
    /// <summary>
    /// Class to produce the xml block for the domain selection / user name entry
    /// </summary>
    public static class DomainComboBoxRequirement
    {
        //<Requirement>
        //    <Credential type="Domain">
        //      {<Save id="saveCred" />}
        //    </Credential>
        //    <Label type="...">Please specify a domain or server</Label>
        //    <Input>
        //      {<AssistiveText>...</AssistiveText>}
        //      <ComboBox>
        //        {<InitialSelection>domain</InitialSelection>}  {could default to domain}
        //        <DisplayValues>
        //          <DisplayValue>
        //            <Display>Incumbent domain</Display>
        //            <Value>domain</Value> 
        //          </DisplayValue>
        //          <DisplayValue>
        //            <Display>Type your server</Display>
        //            <Value>type_server</Value>   
        //          </DisplayValue>
        //        </DisplayValues>
        //      </ComboBox>
        //    </Input>
        //</Requirement>
        
        /// <summary>
        /// Render the xml block for a domain combo box requirement
        /// </summary>
        /// <param name="domainCredentialId">
        /// The id of the domain credenital element
        /// </param>
        /// <param name="displayValues">
        /// The display values
        /// </param>
        /// <param name="initialSelection">
        /// The initial selection, if null or empty or not one of the displayVaues, the first display valye will be selected
        /// </param>
        /// <param name="saveId">
        /// Any save id that should be used to save the prior selection back to the user
        /// </param>
        /// <param name="labelText">
        /// Any localised label text for the requirement
        /// </param>
        /// <param name="labelType">
        /// A string specifying the type of label
        /// </param>
        /// <param name="assistiveText">
        /// Any assistive text to help guide the user (tooltip)
        /// </param>
        /// <returns>
        /// The xml string
        /// </returns>
        public static string Render(
            string domainCredentialId,
            IDictionary<string, string> displayValues,
            string initialSelection,
            string saveId,
            string labelText,
            Template.Requirements.Label.LabelType labelType,
            string assistiveText)
        {
            // The credential id is required, because the Domain credential is identified by it.
            // Null and empty both throw.
            if (string.IsNullOrEmpty(domainCredentialId))
            {
                throw new ArgumentNullException("domainCredentialId");
            }

            // This repeats the check SelectOne makes, so a bad dictionary fails before any XML is
            // built.
            if (displayValues == null || displayValues.Count == 0)
            {
                throw new ArgumentNullException("displayValues");
            }

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(Requirements.Requirement.RequirementStart);
            // saveId is passed through to Credential.Render, which can save the prior domain
            // selection back to the user. Label field ids are null because the label belongs to
            // this requirement.
            sb.AppendLine(Template.Requirements.Credential.Render(Template.Requirements.CredentialType.Domain, domainCredentialId, saveId));
            sb.AppendLine(Template.Requirements.Label.Render(labelText, labelType, null));
            sb.AppendLine(Template.Requirements.Input.ComboBox.Render(displayValues, initialSelection, assistiveText));
            sb.Append(Requirements.Requirement.RequirementEnd);

            return sb.ToString();
        }
    }
}
