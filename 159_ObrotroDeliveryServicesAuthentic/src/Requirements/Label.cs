namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements
{
    using System;
    using System.Text;

    /// <summary>
    /// Defines a set of elements describing a prompt for credentiasl, containing multiple fields for
    /// requirement responses.
    /// </summary>
    public static class Label
    {
        /// <summary>
        /// Describes the type of the lable. This defines whether the label should explain to the user that
        /// the result of the requirement was an error, or just informational.
        /// </summary>
        public enum LabelType
        {
            /// <summary>
            /// Do not display the label content.
            /// </summary>
            none,

            /// <summary>
            /// The label content should be displayed in a normal font size.
            /// </summary>
            plain,

            /// <summary>
            /// The label content should be displayed as a heading in a bold prominent font size.
            /// </summary>
            heading,

            /// <summary>
            /// The label content should describe some information to the user that they should be aware of when progressing
            /// with the authentication process. This could be highlighing information or progressing to the next stage in
            /// the authentication process.
            /// </summary>
            information,

            /// <summary>
            /// The label content should describe some information to the user that indicates which was not an error.The
            /// label content should describe the problem that has occurred and ideally an action to take.For example 'Invalid User,
            /// password change is required before you can authenticate.'
            /// </summary>
            warning,

            /// <summary>
            /// The label content should describe some information to the user that indicates which was an severe error that has
            /// occurred which quite possibly cannot be corrected by the user and an administrator should probably log this occurence.
            /// </summary>
            error,

            /// <summary>
            /// The label content should describe to the user that an event has occurred in the authentication process such as:
            /// 'you reset your password successfully'.
            /// </summary>
            confirmation,

            /// <summary>
            /// An image that should be displayed in a label control.
            /// </summary>
            image
        }

        #region "Static Properties"

        /// <summary>
        /// The start of the label element.
        /// </summary>
        private const string LabelStart = @"        <Label>";

        /// <summary>
        /// The start of the highlights element, used to define that a container of requirements should be rendered as a highlight field.
        /// </summary>
        public static readonly string HighlightsStart = @"          <HighlightFields>";
        /// <summary>
        /// Each highlighted field is written as a CredentialID inside HighlightFields, naming a
        /// credential by its ID.
        /// </summary>
        public static readonly string HighlightedCredentialIdFormat = @"            <CredentialID>{0}</CredentialID>";
        public static readonly string HighlightsEnd = @"          </HighlightFields>";

        /// <summary>
        /// The end of the label element.
        /// </summary>
        private const string LabelEnd = @"        </Label>";

        /// <summary>
        /// The maarkup for the highlight field end.
        /// </summary>
        public static readonly string HiglightsLabelEndFormat = @"          </HighlightFields>";

        /// <summary>
        /// The markup for the image content of a label.
        /// </summary>
        private const string ImageFormat = @"          <Binary>{0}</Binary>
          <Type>image</Type>";

        /// <summary>
        /// The markup for text content only of a label.
        /// </summary>
        private const string TextFormat = @"          <Text>{0}</Text>";

        /// <summary>
        /// The markup for text content with the text type.
        /// </summary>
        private const string TypedTextFormat = @"          <Text>{0}</Text>
          <Type>{1}</Type>";

        /// <summary>
        /// The type format to include in the label element.
        /// </summary>
        private const string TypeFormat = @"          <Type>{0}</Type>";
        #endregion

        #region Xml format definitions

        /// <summary>
        /// Renders a LabelRequirement with the given label.
        /// </summary>
        /// <param name="label">The label to include in the response. This can be either a textual description or an image in bytes.</param>
        /// <param name="labelType">An enumeration describing the type of the label and how it should be rendered. It can either be textual or an image.
        /// If the LabelType is not set to image then the label will be treated as a string.</param>
        /// <param name="fieldIds">An set of field ids to use to make a set of requirments appear in a highlights block.</param>
        /// <returns>A credential prompt.</returns>
        public static string Render(string label, LabelType labelType, System.Collections.Generic.IEnumerable<string> fieldIds)
        {
            var builder = new StringBuilder();
            builder.AppendLine(LabelStart);
            // The enum names are lower case because they are written directly as the Type element
            // text, for example LabelType.error gives error.
            switch(labelType)
            {
                case LabelType.image:
                {
                    // Image labels hold the image text as Binary, for example a data URI from the
                    // engine's Images, and never write a Text element.
                    builder.AppendLine(string.Format(ImageFormat, label));
                    break;
                }
                case LabelType.none:
                {
                    // A none label may omit the text, but its Type is still written so the reader
                    // knows it is a none type.
                    if(!string.IsNullOrEmpty(label))
                    {
                        builder.AppendLine(string.Format(TextFormat, label));
                    }

                    // The label could be null and the UI needs to know it's a none type
                    builder.AppendLine(string.Format(TypeFormat, labelType));
                    break;
                }
                case LabelType.information:
                case LabelType.warning:
                case LabelType.error:
                {
                    // Highlights are only written for information, warning and error labels; other
                    // types ignore fieldIds.
                    if (fieldIds == null)
                    {
                        builder.AppendLine(string.Format(TypedTextFormat, label, labelType));
                    }
                    else
                    {
                        // An empty fieldIds list still writes an empty HighlightFields block,
                        // unlike null which writes none.
                        builder.AppendLine(HighlightsStart);
                        foreach (var fieldId in fieldIds)
                        {
                            builder.AppendLine(string.Format(HighlightedCredentialIdFormat, fieldId));
                        }
                        builder.AppendLine(HiglightsLabelEndFormat);
                        builder.AppendLine(string.Format(TypedTextFormat, label, labelType));
                    }

                    break;
                }
                default:
                {
                    // Plain, heading and confirmation labels always write Text, even when the
                    // label is null, giving an empty Text element.
                    builder.AppendLine(string.Format(TypedTextFormat, label, labelType));
                    break;
                }
            }

            builder.Append(LabelEnd);
            return builder.ToString();
        }
        #endregion
    }
}
