namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Defines a control that is a cross between a combo box and a list box. The MultiComboBox control has two lists. The
    /// lists are comprised of a selection and right arrow and left arrow buttons with the right arrow pushing an item into
    /// a selection list and the left arrow poping an item off the selection list and back into the items list.
    /// </summary>
    public static class MultiComboBox
    {
        /// <summary>
        /// The markup for the start of a multi combo box.
        /// </summary>
        private const string MultiComboBoxStart = @"          <MultiComboBox>";

        /// <summary>
        /// The markup for the start of the displays values collection.
        /// </summary>
        private const string DisplayValuesStart = @"            <DisplayValues>";

        /// <summary>
        /// The markup for the start of a display value.
        /// </summary>
        private const string DisplayValueStart = @"              <DisplayValue>";

        /// <summary>
        /// The markup in the display value for the display value text.
        /// </summary>
        private const string DisplayFormat = @"                <Display>{0}</Display>";

        /// <summary>
        /// The markup in the display value for the value text that the display value maps to.
        /// </summary>
        private const string ValueFormat = @"                <Value>{0}</Value>";

        /// <summary>
        /// The markup in the display value to describe whether the multi combo item should be selected when rendering the template.
        /// </summary>
        private const string SelectFormat = @"                <Select>{0}</Select>";

        /// <summary>
        /// The markup for the end of the display value.
        /// </summary>
        private const string DisplayValueEnd = @"              </DisplayValue>";

        /// <summary>
        /// The markup for the end of a display values collection.
        /// </summary>
        private const string DisplayValuesEnd = @"            </DisplayValues>";

        /// <summary>
        /// The markup for the end of a multi combo box.
        /// </summary>
        private const string MultiComboBoxEnd = @"          </MultiComboBox>";

        /// <summary>
        /// Render a MultiComboBox collection when building a template.
        /// </summary>
        /// <param name="displayValues">The name of the combo box item to be displayed along with the value the comb box item maps to. </param>
        /// <param name="assistiveText">Text that gives the user some context on what the purpose of the multi column combo box.</param>
        /// <returns>The list of multi combo box elements.</returns>
        public static string Render(IDictionary<string, Tuple<string, bool?>> displayValues, string assistiveText)
        {
            // An empty dictionary is rejected too, because a multi combo box with no items cannot
            // be used.
            if(displayValues == null || displayValues.Count == 0)
            {
                throw new ArgumentNullException("displayValues");
            }

            var builder = new StringBuilder();
            builder.AppendLine(Constants.InputStart);

            // Optionally render the assistive text element.
            if (!string.IsNullOrEmpty(assistiveText))
            {
                builder.AppendLine(string.Format(Constants.AssistiveTextFormat, assistiveText));
            }

            builder.AppendLine(MultiComboBoxStart);

            builder.AppendLine(DisplayValuesStart);
            // Keys are written as Display and Item1 as Value; items appear in the dictionary's own
            // order.
            foreach (var key in displayValues.Keys)
            {
                var pair = displayValues[key];
                builder.AppendLine(DisplayValueStart);
                builder.AppendLine(string.Format(DisplayFormat, key));
                builder.AppendLine(string.Format(ValueFormat, pair.Item1));
                // A null Item2 leaves out Select entirely, which differs from writing false.
                if(pair.Item2.HasValue)
                {
                    builder.AppendLine(string.Format(SelectFormat, pair.Item2.Value ? Constants.XmlTrue : Constants.XmlFalse));
                }
                builder.AppendLine(DisplayValueEnd);
            }

            builder.AppendLine(DisplayValuesEnd);
            builder.AppendLine(MultiComboBoxEnd);
            builder.Append(Constants.InputEnd);
            return builder.ToString();
        }
    }
}
