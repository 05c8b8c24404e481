namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Looks that a chrome template reads from its control.
    /// </summary>
    public enum VisualStyle
    {
        Light,
        Dark
    }

    public enum ComboBoxStyle
    {
        Light,
        Dark
    }

    public enum SelectionStyle
    {
        Graduated
    }

    public enum SortState
    {
        Unsorted,
        Ascending,
        Descending
    }

    public enum ButtonType
    {
        Button
    }

    public enum LogoColor
    {
        Grey
    }

    /// <summary>
    /// The segment of a split group that a button draws.
    /// </summary>
    public enum SplitButtonType
    {
        Left,
        MiddleH,
        Right
    }
}
