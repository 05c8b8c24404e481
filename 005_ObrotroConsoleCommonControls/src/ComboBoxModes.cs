namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// How wide a combo box's drop-down is.
    /// </summary>
    public enum DropDownWidthMode
    {
        ParentWidth
    }

    public enum ComboBoxType
    {
        Normal
    }
}
