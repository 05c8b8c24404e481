/*
 * Fills a key/value list with fixed column titles and five sample rows, so that the list can be
 * previewed at design time.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Designer
{
    using System.ComponentModel;

    using Obrotro.DeliveryServices.Admin.Presentation.Controls;

    [Localizable(false)]
    internal class KeyValueDesignerViewModel : KeyValueListViewModel
    {
        public KeyValueDesignerViewModel()
        {
            KeyTitle = "Names";
            ValueTitle = "Values";
            ShowColumnTitles = true;
            
            // Add sample items
            for (int i = 1; i < 6; i++)
            {
                // Runs for i = 1 to 5, which gives the rows "Name 1"/"Value 1" through "Name
                // 5"/"Value 5".
                AddItem(string.Format("Name {0}", i), string.Format("Value {0}", i));
            }
        }
    }
}
