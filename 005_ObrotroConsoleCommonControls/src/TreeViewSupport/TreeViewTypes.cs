using System.Collections;

namespace Obrotro.Console.CommonControls.TreeViewSupport
{
    public enum TreeViewItemStyle
    {
        Normal
    }

    /// <summary>
    /// How a tree item's check box behaves when clicked: a CheckBox toggles, the others only
    /// check.
    /// </summary>
    public enum CheckBehaviorType
    {
        CheckBox,
        RadioButton
    }

    /// <summary>
    /// A tree item that fetches its own children when DynamicTreeViewManager expands it.
    /// </summary>
    public interface IDynamicChildProvider
    {
        IEnumerable GetChildren();
    }
}
