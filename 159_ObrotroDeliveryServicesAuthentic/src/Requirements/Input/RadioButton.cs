using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input
{
    /// <summary>
    /// Class to produce the xml block for the radio button xml
    /// </summary>
    public static class RadioButton
    {
        /// <summary>
        /// Constant for the start tag for radio button
        /// </summary>
        private const string RadioButtonStart = "          <RadioButton>";

        /// <summary>
        /// Constant for the end tag for radio button
        /// </summary>
        private const string RadioButtonEnd = "          </RadioButton>";

        //XML format for radio button
        //<Input>
        //  {<AssistiveText>...</AssistiveText>}
        //  <RadioButton>
        //    <InitialSelection>domain</InitialSelection>  {could default to domain}
        //    <DisplayValues>
        //      <DisplayValue>
        //        <Display>Type your server</Display>
        //        <Value>type_server</Value>
        //      </DisplayValue>
        //      <DisplayValue>
        //        <Display>Incumbent domain</Display>
        //        <Value>domain</Value>
        //      </DisplayValue>
        //    </DisplayValues>
        //  </RadioButton>
        //</Input>
        public static string Render(IDictionary<string, string> displayValues, string initialSelection, string assistiveText)
        {
            // Builds one Input block for a radio button. Assistive text is omitted when null or
            // empty. The choice list and initial selection come from SelectOne, which throws
            // ArgumentNullException when displayValues is null or empty. The result has no
            // trailing newline after </Input>, so callers can append it with AppendLine.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Constants.InputStart); //<Input>
            if (!string.IsNullOrEmpty(assistiveText))
            {
                sb.AppendLine(string.Format(Constants.AssistiveTextFormat, assistiveText));
            }
            sb.AppendLine(RadioButtonStart);
            // SelectOne writes inside the RadioButton element, so this call must stay between the
            // start and end tags.
            SelectOne.Render(sb, displayValues, initialSelection);
            sb.AppendLine(RadioButtonEnd);
            sb.Append(Constants.InputEnd);
            return sb.ToString();
        }
    }
}
