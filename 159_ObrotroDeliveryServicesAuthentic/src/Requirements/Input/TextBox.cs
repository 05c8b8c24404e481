using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input
{
    public class TextBox
    {
        /// <summary>
        /// The default constraint regex for text boxes
        /// </summary>
        public const string DefaultConstraint = ".+";

        /// <summary>
        /// Constant for the start tag for a text input
        /// </summary>
        private const string TextBoxStart = "          <Text>";

        /// <summary>
        /// Constant for the start tag for secret sub-element
        /// </summary>
        private const string SecretFormat = "            <Secret>{0}</Secret>";

        /// <summary>
        /// Constant for the read only sub-element
        /// </summary>
        private const string ReadOnlyFormat = "            <ReadOnly>{0}</ReadOnly>";

        /// <summary>
        /// Constant for the initial value format sub-element
        /// </summary>
        private const string InitialValueFormat = "            <InitialValue>{0}</InitialValue>";
        
        /// <summary>
        /// Constant for the constraint format sub-element
        /// </summary>
        private const string ConstaintFormat = "            <Constraint>{0}</Constraint>";

        /// <summary>
        /// Constant for the end tag for a text input
        /// </summary>
        private const string TextBoxEnd = "          </Text>";

        //FORMAT:
        //<Input>
        //  {<AssistiveText>test</AssistiveText>}
        //  <Text>
        //    {<Secret>true|false</Secret>}
        //    {<ReadOnly>true|false</ReadOnly>}
        //    {<InitialValue>Don't change this</InitialValue>}
        //    {<Constraint>[A-Za-z]*</Constraint>}
        //  </Text>
        //</Input>

        /// <summary>
        /// Renders a TextBox xml block
        /// </summary>
        /// <param name="assistiveText">
        /// The assistive text to give context to this input
        /// </param>
        /// <param name="initialText">
        /// Any pre-canned initial text, if null the initial value will not be specified
        /// </param>
        /// <param name="constraint">
        /// The regex constraint.  If null the constraint value will not be specified.
        /// </param>
        /// <param name="secret">
        /// Whether or not the contents of this text box should be secret.  If null, no value is specified in the xml.
        /// </param>
        /// <param name="readOnly">
        /// Whether or not to allow the contents of this text box to be changed in UI, if null, nu value will be specified in the xml.
        /// </param>
        /// <returns>
        /// The populated xml block for the text box
        /// </returns>
        public static string Render(string assistiveText, string initialText, string constraint, bool? secret, bool? readOnly)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Constants.InputStart); //<Input>
            // Unlike the other inputs, only null skips assistive text here, so an empty string
            // still produces an empty AssistiveText element.
            if (assistiveText != null)
            {
                sb.AppendLine(string.Format(Constants.AssistiveTextFormat, assistiveText));
            }
            // Optional children are written in a fixed order: Secret, ReadOnly, InitialValue, then
            // Constraint. Keep this order in line with the documented format.
            sb.AppendLine(TextBoxStart);

            if (secret.HasValue)
            {
                sb.AppendLine(string.Format(SecretFormat, secret.Value ? Constants.XmlTrue : Constants.XmlFalse));
            }

            if (readOnly.HasValue)
            {
                sb.AppendLine(string.Format(ReadOnlyFormat, readOnly.Value ? Constants.XmlTrue : Constants.XmlFalse));
            }

            // An empty initialText is still written as an empty InitialValue element. Only null
            // leaves the element out.
            if (initialText != null)
            {
                sb.AppendLine(string.Format(InitialValueFormat, initialText));
            }

            if (constraint != null)
            {
                // The constraint regex is inserted without escaping. DefaultConstraint ".+" is not
                // applied here, so a null constraint writes no Constraint element at all.
                sb.AppendLine(string.Format(ConstaintFormat, constraint));
            }

            sb.AppendLine(TextBoxEnd);
            sb.Append(Constants.InputEnd);
            return sb.ToString();
        }
	}
}
