/*
 * Builds a fixed table once, in the static constructor, that maps each listed ObrotroTextStyle to
 * its colour, weight, size and slant. Point sizes are converted to device-independent pixels as
 * each entry is made. The converters look entries up by style through StyleToStyleDef and read one
 * field each.
 */
using System.Collections.Generic;
using System.Windows;
using Obrotro.Console.CommonControls.Text;

namespace Obrotro.Console.CommonControls.Converters
{
    /// <summary>
    /// The table of text style presets that the TextStyleTo* converters read: colour, weight, size
    /// and slant for each ObrotroTextStyle.
    /// </summary>
    sealed class TextStyleDefinition
    {
        /// <summary>
        /// One shared converter parses every size string in the table.
        /// </summary>
        static readonly FontSizeConverter _sizeConverter = new FontSizeConverter();

        static readonly IDictionary<ObrotroTextStyle, TextStyleDefinition> _styleToStyleDef =
            new Dictionary<ObrotroTextStyle, TextStyleDefinition>();

        /// <summary>
        /// Each style is added once. Add throws on a duplicate key, and a style left out of this
        /// list makes the converters' lookup throw KeyNotFoundException.
        /// </summary>
        static TextStyleDefinition()
        {
            _styleToStyleDef.Add(ObrotroTextStyle.Base, 
       new TextStyleDefinition(ObrotroTextColor.Base, FontWeights.Regular, "9pt", FontStyles.Normal));
            _styleToStyleDef.Add(ObrotroTextStyle.Title, 
       new TextStyleDefinition(ObrotroTextColor.Title, FontWeights.Bold, "18pt", FontStyles.Normal));
            _styleToStyleDef.Add(ObrotroTextStyle.Header1, 
       new TextStyleDefinition(ObrotroTextColor.Base, FontWeights.SemiBold, "10pt", FontStyles.Normal));
            _styleToStyleDef.Add(ObrotroTextStyle.Header2, 
       new TextStyleDefinition(ObrotroTextColor.Base, FontWeights.SemiBold, "9pt", FontStyles.Normal));
            _styleToStyleDef.Add(ObrotroTextStyle.Header3, 
       new TextStyleDefinition(ObrotroTextColor.Base, FontWeights.Regular, "9pt", FontStyles.Normal));
            _styleToStyleDef.Add(ObrotroTextStyle.InfoText, 
       new TextStyleDefinition(ObrotroTextColor.Light, FontWeights.Regular, "9pt", FontStyles.Normal));
            // EmbeddedInfoText is the only italic preset.
            _styleToStyleDef.Add(ObrotroTextStyle.EmbeddedInfoText, 
       new TextStyleDefinition(ObrotroTextColor.Light, FontWeights.Regular, "9pt", FontStyles.Italic));
            _styleToStyleDef.Add(ObrotroTextStyle.FieldLabel, 
       new TextStyleDefinition(ObrotroTextColor.Base, FontWeights.Regular, "9pt", FontStyles.Normal));
            _styleToStyleDef.Add(ObrotroTextStyle.DataText, 
       new TextStyleDefinition(ObrotroTextColor.Base, FontWeights.SemiBold, "9pt", FontStyles.Normal));
            _styleToStyleDef.Add(ObrotroTextStyle.Subtext, 
       new TextStyleDefinition(ObrotroTextColor.Medium, FontWeights.Regular, "9pt", FontStyles.Normal));
            _styleToStyleDef.Add(ObrotroTextStyle.Subtitle, 
       new TextStyleDefinition(ObrotroTextColor.Base, FontWeights.SemiBold, "13pt", FontStyles.Normal));
            _styleToStyleDef.Add(ObrotroTextStyle.SplashBody, 
       new TextStyleDefinition(ObrotroTextColor.Medium, FontWeights.Bold, "10pt", FontStyles.Normal));
            _styleToStyleDef.Add(ObrotroTextStyle.SplashTitle, 
       new TextStyleDefinition(ObrotroTextColor.Base, FontWeights.SemiBold, "20pt", FontStyles.Normal));
        }

        /// <summary>
        /// Setters are public and the entries are shared, so assigning a field changes what every
        /// converter returns afterwards.
        /// </summary>
        public ObrotroTextColor Color { get; set; }

        public FontWeight Weight { get; set; }

        public double Size { get; set; }

        public FontStyle FontStyle { get; set; }

        public TextStyleDefinition(
            ObrotroTextColor color, FontWeight weight, string size, FontStyle fontStyle)
        {
            Color = color;
            Weight = weight;
            // FontSizeConverter reads a pt suffix as 96/72 pixels per point: 9pt gives 12, 10pt
            // about 13.33, 13pt about 17.33, 18pt gives 24 and 20pt about 26.67.
            Size = (double)_sizeConverter.ConvertFromString(size);
            FontStyle = fontStyle;
        }

        /// <summary>
        /// Hands out the live dictionary itself, not a copy, so edits through it reach every
        /// converter.
        /// </summary>
        public static IDictionary<ObrotroTextStyle, TextStyleDefinition> StyleToStyleDef
        {
            get { return _styleToStyleDef; }
        }
    }
}
