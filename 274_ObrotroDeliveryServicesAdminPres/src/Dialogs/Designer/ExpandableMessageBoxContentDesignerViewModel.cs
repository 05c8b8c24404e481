/*
 * Design-time content for the expandable message box. It holds sample properties plus the two
 * lists of property names that ExpandableMessageBoxViewModel resolves by reflection into key/value
 * rows. The constructor turns on column titles for both sections and fills every sample value.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Obrotro.Console.CommonControls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.Designer
{
    [Localizable(false)]
    class ExpandableMessageBoxContentDesignerViewModel : ExpandableMessageBoxContentViewModelBase
    {
        public ExpandableMessageBoxContentDesignerViewModel()
        {
            ShowFixedContentTitles = true;
            FixedContentKeyTitle = "Fixed Keys";
            FixedContentValueTitle = "Fixed Values";

            ShowExpandableContentTitles = true;
            ExpandableContentKeyTitle = "Expandable Keys";
            ExpandableContentValueTitle = "Expandable Values";

            Name = "Unfriendly name";
            FriendlyName = "This is the friendly name of the content";
            Description = "This is the description of the content.";
            Total = 42;
            // Taken at construction, so the date shown is the time this instance was created.
            StartDate = DateTime.Now;
        }

        public string Name { get; set; }

        [DisplayName("Friendly Name")]
        public string FriendlyName { get; set; }

        public string Description { get; set; }

        public int Total { get; set; }

        [DisplayName("Start Date")]
        public DateTime StartDate { get; set; }

        [DisplayName("Colours")]
        public string ColourNames { get { return GetColourNames(); } }

        // Methods

        public string GetColourNames()
        {
            // Aggregate joins the names pairwise, giving "Red, Orange, Yellow, Green, Blue,
            // Indigo, Violet".
            string[] colourNames = new string[] {"Red", "Orange", "Yellow", "Green", "Blue", "Indigo", "Violet"};
            string concat = colourNames.Aggregate((current, next) => string.Format("{0}, {1}", current, next));
            return concat;
        }

        // ExpandableMessageBoxContentViewModelBase members

        public override System.Collections.Generic.IList<string> FixedContentPropertyNames
        {
            // Each name must match a public property of this type to get a caption and value. The
            // empty entries match no property, so the view model emits a row with an empty key and
            // empty value, a blank row between groups. A new list is built on every read.
            get
            {
                return new System.Collections.Generic.List<string>
                        {
                            "Name",
                            "Description",
                            "Total",
                            string.Empty,
                            "FriendlyName",
                            "StartDate",
                            string.Empty,
                            "ColourNames"
                        };
            }
        }

        public override System.Collections.Generic.IList<string> ExpandableContentPropertyNames
        {
            get
            {
                // Names shown only when the details are expanded. All three are also in the fixed
                // list, so they appear in both sections.
                return new System.Collections.Generic.List<string>
                        {
                            "FriendlyName",
                            "StartDate",
                            "ColourNames"
                        };
            }
        }
    }
}
