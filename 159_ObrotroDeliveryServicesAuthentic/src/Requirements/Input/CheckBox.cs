using System.Linq;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input
{
    public static class CheckBox
    {
        //FORMAT:
        //<Input>
        //  {<AssistiveText>test</AssistiveText>}
        //  <CheckBox>
        //    {<InitialValue>true</InitialValue>}
        //  </CheckBox>
        //</Input>

        /// <summary>
        /// Constant for the start tag for check box
        /// </summary>
        private const string CheckBoxStart = "          <CheckBox>";

        /// <summary>
        /// Constant for the start tag for initial value
        /// </summary>
        private const string InitialValueFormat = "            <InitialValue>{0}</InitialValue>";

        /// <summary>
        /// Constant for the end tag for check box
        /// </summary>
        private const string CheckBoxEnd = "          </CheckBox>";

        /// <summary>
        /// Creates an Input xml block for a checkbox
        /// </summary>
        /// <returns>
        /// A string containing the xml
        /// </returns>
        /// <param name="initiallyChecked">
        /// The initial setting of the checkbox
        /// </param>
        public static string Render(bool? initiallyChecked, string assistiveText)
        {
            // Builds one Input block for a check box. A null initiallyChecked leaves out
            // InitialValue entirely rather than writing false.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Constants.InputStart); //<Input>
            if (!string.IsNullOrEmpty(assistiveText))
            {
                sb.AppendLine(string.Format(Constants.AssistiveTextFormat, assistiveText));
            }
            sb.AppendLine(CheckBoxStart);

            if (initiallyChecked.HasValue)
            {
                // Writes lowercase "true" or "false" from Constants, not bool.ToString(), which
                // would give "True" or "False".
                sb.AppendLine(string.Format(InitialValueFormat, initiallyChecked.Value ? Constants.XmlTrue : Constants.XmlFalse));
            }

            sb.AppendLine(CheckBoxEnd);
            // Append, not AppendLine, so the block ends at </Input> and the enclosing requirement
            // controls the line break.
            sb.Append(Constants.InputEnd);
            return sb.ToString();
        }
    }
}
