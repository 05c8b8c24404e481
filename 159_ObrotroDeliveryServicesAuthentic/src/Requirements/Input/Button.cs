using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input
{
    /// <summary>
    /// Class to produce the xml block for the button xml
    /// </summary>
    public static class Button
	{
        //<Input>
        //  {<AssistiveText>...</AssistiveText>}
        //  <Button>...</Button>
        //</Input>

        /// <summary>
        /// Constant for the format of a button
        /// </summary>
        private const string ButtonFormat = "          <Button>{0}</Button>";

        /// <summary>
        /// Create an Input block for a button
        /// </summary>
        /// <param name="buttonText">
        /// The text on the button
        /// </param>
        /// <param name="assistiveText">
        /// Assistive Text for this button
        /// </param>
        /// <returns>
        /// The Input block xml
        /// </returns>
        public static string Render(string buttonText, string assistiveText)
        {
            // Button text is written even when null or empty, which gives an empty Button element.
            // Assistive text is skipped when null or empty.
            var sb = new StringBuilder();

            sb.AppendLine(Constants.InputStart);
            if (!string.IsNullOrEmpty(assistiveText))
            {
                sb.AppendLine(string.Format(Constants.AssistiveTextFormat, assistiveText));
            }

            sb.AppendLine(string.Format(ButtonFormat, buttonText));
            sb.Append(Constants.InputEnd);

            return sb.ToString();
        }
    }
}
