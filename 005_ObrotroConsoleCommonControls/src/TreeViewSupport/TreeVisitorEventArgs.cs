using System;

namespace Obrotro.Console.CommonControls.TreeViewSupport
{
    /// <summary>
    /// Event arguments that a visitor visting a tree gets on each item visited
    /// </summary>
    public class TreeVisitorEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates a new TreeVisitorEventArgs
        /// </summary>
        /// <param name="item">The item.</param>
        public TreeVisitorEventArgs(TreeItemViewModel item)
        {
            // VisitChildren and Abort start false. The item is stored as given, without a null
            // check.
            Item = item;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this visitor should process the children.
        /// </summary>
        public bool VisitChildren { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the tree visiting should stop immediately.
        /// </summary>
        public bool Abort { get; set; }

        /// <summary>
        /// Gets the item that was just visited
        /// </summary>
        public TreeItemViewModel Item { get; private set; }
    }
}
