namespace Obrotro.Console.CommonControls.TreeViewSupport
{
    /// <summary>
    /// Expanding placeholder indicates that the treeview is dynamic, but the user has selected an item and we're currently waiting for some
    /// potential children/children
    /// </summary>
    public sealed class ExpandingPlaceholder : TreeItemViewModel
    {

    }
}
