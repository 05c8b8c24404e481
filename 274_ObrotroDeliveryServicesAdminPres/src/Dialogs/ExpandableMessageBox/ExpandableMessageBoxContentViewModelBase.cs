using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox
{
    /// <summary>
    /// Base for objects whose public properties are listed by name in an expandable message box; a
    /// concrete type names which properties go in the fixed list and which go in the details.
    /// </summary>
    public abstract class ExpandableMessageBoxContentViewModelBase
    {
        /// <summary>
        /// Column titles start hidden and empty, so a derived type must opt in to show them.
        /// </summary>
        protected ExpandableMessageBoxContentViewModelBase()
        {
            ShowFixedContentTitles = false;
            FixedContentKeyTitle = string.Empty;
            FixedContentValueTitle = string.Empty;

            ShowExpandableContentTitles = false;
            ExpandableContentKeyTitle = string.Empty;
            ExpandableContentValueTitle = string.Empty;
        }

        /// <summary>
        /// Gets a collection of property names that represent properties in the concrete view model,
        /// to be shown all the time. This collection can be empty.
        /// </summary>
        public abstract IList<string> FixedContentPropertyNames { get; }

        /// <summary>
        /// Gets a collection of property names that represent properties in the concrete view model,
        /// to be shown when the dialog's details are expanded. This collection can be empty.
        /// </summary>
        public abstract IList<string> ExpandableContentPropertyNames { get; }

        /// <summary>
        /// These title settings are copied into the display lists only when the matching name list
        /// is non-empty.
        /// </summary>
        public bool ShowFixedContentTitles { get; set; }
        public string FixedContentKeyTitle { get; set; }
        public string FixedContentValueTitle { get; set; }

        public bool ShowExpandableContentTitles { get; set; }
        public string ExpandableContentKeyTitle { get; set; }
        public string ExpandableContentValueTitle { get; set; }
    }
}
