/*
 * Tree item that shows an error in place of children; a null or empty message falls back to the
 * TreeNode_Error resource text.
 */
using Obrotro.Console.CommonControls.Properties;

namespace Obrotro.Console.CommonControls.TreeViewSupport
{
    public class ErrorTreeItemViewModel : TreeItemViewModel
    {
        public ErrorTreeItemViewModel(string message)
        {
            ErrorMessage = string.IsNullOrEmpty(message) ? Resources.TreeNode_Error : message;
        }

        public string ErrorMessage { get; private set; }
    }

}
