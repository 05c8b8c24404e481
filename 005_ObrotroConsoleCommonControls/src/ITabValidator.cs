namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// Decides whether an ObrotroTabControl may move from one tab to another.
    /// </summary>
    public interface ITabValidator
    {
        bool ValidateTab(ObrotroTabControl tabControl, TabValidationEventArgs e);
    }
}
