namespace Obrotro.Console.CommonControls.Text
{
    /// <summary>
    /// The text style presets; TextStyleDefinition holds the look of each.
    /// </summary>
    public enum ObrotroTextStyle
    {
        Base,
        Title,
        Header1,
        Header2,
        Header3,
        InfoText,
        EmbeddedInfoText,
        FieldLabel,
        DataText,
        Subtext,
        Subtitle,
        SplashBody,
        SplashTitle
    }

    /// <summary>
    /// The text colours; TextColorConverter turns each into a brush.
    /// </summary>
    public enum ObrotroTextColor
    {
        Base,
        Medium,
        Light,
        Title,
        White
    }
}
