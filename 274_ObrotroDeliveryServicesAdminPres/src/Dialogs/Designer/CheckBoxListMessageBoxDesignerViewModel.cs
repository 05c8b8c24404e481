/*
 * Supplies sample data for the check box list message box at design time: a caption, title,
 * description, button labels, an info message with icon, and four rows of OlympicCity items.
 * Localizable(false) marks its literal strings as not needing translation.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CheckBoxListMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.Designer;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.Designer
{
    [Localizable(false)]
    class CheckBoxListMessageBoxDesignerViewModel : CheckBoxListMessageBoxViewModel
    {
        /// <summary>
        /// Chains to the provider constructor with null, so the design-time instance has no message
        /// box provider.
        /// </summary>
        public CheckBoxListMessageBoxDesignerViewModel()
            : this(null)
        {
            // nothing
        }

        public CheckBoxListMessageBoxDesignerViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            WindowTitle = "Window Title";
            Title = "The title";
            Description = "The description";
            OkText = "Oui";
            CancelText = "Non";

            InfoMessageIcon = Icon.Information;
            InfoMessageText = "This is some information text.  If there's a lot of it then it will wrap onto multiple lines.  If no text is set then the icon and label are not shown.";

            // Items receives a List<object> of four OlympicCity rows, each with every property
            // set.
            var list = new List<object>()
                           {
                               new OlympicCity() {City = "London", Country = "England", Year = 2012, NotDisplayed = "Bla"},
                               new OlympicCity() {City = "Vancouver", Country = "Canada", Year = 2010, NotDisplayed = "Bla"},
                               new OlympicCity() {City = "Beijing", Country = "China", Year = 2008, NotDisplayed = "Bla"},
                               new OlympicCity() {City = "Torino", Country = "Italy", Year = 2006, NotDisplayed = "Whatever"}
                           };

            Items = list;
        }
    }

    /// <summary>
    /// Row type for the sample list; three of its properties carry DisplayName captions and
    /// NotDisplayed carries none.
    /// </summary>
    class OlympicCity
    {
        [DisplayName("Host City")]
        public string City { get; set; }
        [DisplayName("Country")]
        public string Country {get ; set; }
        [DisplayName("Year Hosted")]
        public int Year { get; set; }
        public string NotDisplayed {get; set;}
    }
}
