namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input
{
    /// <summary>
    /// Contains some constants that are used throughout the Input rendering template
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Use this singleton if you have no input for the requirement
        /// </summary>
        public static readonly string NoInput = "        <Input />";

        /// <summary>
        /// Use this singleton for the start of an input element
        /// </summary>
        public static readonly string InputStart = "        <Input>";

        /// <summary>
        /// Use this singleton for the end of an input element
        /// </summary>
        public static readonly string InputEnd = "        </Input>";

        /// <summary>
        /// Use this string format for the assitive text for an input element
        /// </summary>
        public static readonly string AssistiveTextFormat = "          <AssistiveText>{0}</AssistiveText>";

        /// <summary>
        /// Use this singleton to represent true in the Xml
        /// </summary>
        public static readonly string XmlTrue = "true";

        /// <summary>
        /// Use this singleton to represent false in the Xml
        /// </summary>
        public static readonly string XmlFalse = "false";
    }
}
