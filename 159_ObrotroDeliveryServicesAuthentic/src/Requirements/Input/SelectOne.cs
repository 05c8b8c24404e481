using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input
{
    public static class SelectOne
    {
        /// <summary>
        /// Constant for the initial selection format for either RadioButton or Combobox
        /// </summary>
        private const string InitialSelectionFormat = "            <InitialSelection>{0}</InitialSelection>";

        /// <summary>
        /// Constant for the start tag for display values for radio button and combo box
        /// </summary>
        private const string DisplayValuesStart = "            <DisplayValues>";

        /// <summary>
        /// Constant for the start tag for display values for display value
        /// </summary>
        private const string DisplayValueStart = "              <DisplayValue>";

        /// <summary>
        /// Constant for the format string for a display for a display value
        /// </summary>
        private const string DisplayFormat = "                <Display>{0}</Display>";

        /// <summary>
        /// Constant for the format string for a value for a display value
        /// </summary>
        private const string ValueFormat = "                <Value>{0}</Value>";

        /// <summary>
        /// Constant for the end tag for display value
        /// </summary>
        private const string DisplayValueEnd = "              </DisplayValue>";

        /// <summary>
        /// Constant for the end tag for display values
        /// </summary>
        private const string DisplayValuesEnd = "            </DisplayValues>";

        /// <summary>
        /// Render the display values and initial selections for selecting one of a display value
        /// </summary>
        /// <param name="sb">
        /// The string builder to which to render
        /// </param>
        /// <param name="displayValues">
        /// The display values
        /// </param>
        /// <param name="initialSelection">
        /// The initial selection, if null or empty or not one of the displayVaues, the first display valye will be selected
        /// </param>
        public static void Render(StringBuilder sb, IDictionary<string, string> displayValues, string initialSelection)
        {
            // An empty dictionary is rejected with ArgumentNullException, not ArgumentException,
            // so callers catching by type see the same exception for null and for empty.
            if (displayValues == null || displayValues.Count == 0)
            {
                throw new ArgumentNullException("displayValues");
            }

            //
            // If our intial selection is invalid, then set it to the first one

            if (!displayValues.Values.Contains(initialSelection))
            {
                // First() follows the dictionary's enumeration order. For a Dictionary this order
                // is not guaranteed to be the insertion order.
                initialSelection = displayValues.Values.First();
            }

            //
            // For combo boxes we allow not presenting an initial selection
            // (RadioButton disallows by validation of field types)

            if (!string.IsNullOrEmpty(initialSelection))
            {
                sb.AppendLine(string.Format(InitialSelectionFormat, initialSelection));
            }

            sb.AppendLine(DisplayValuesStart);
            // Keys are what is displayed and values are what is submitted. Neither is XML-escaped,
            // so text containing < or & goes into the output as it is.
            foreach (string key in displayValues.Keys)
            {
                sb.AppendLine(DisplayValueStart);
                sb.AppendLine(string.Format(DisplayFormat, key));
                sb.AppendLine(string.Format(ValueFormat, displayValues[key]));
                sb.AppendLine(DisplayValueEnd);
            }

            sb.AppendLine(DisplayValuesEnd);
        }
    }

}
