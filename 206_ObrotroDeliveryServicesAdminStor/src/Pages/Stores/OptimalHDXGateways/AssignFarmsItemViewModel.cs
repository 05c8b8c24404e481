/*
 * One check-box row in the farm assignment dialog, holding a farm name and whether it is selected.
 */
using System.Linq.Expressions;
using Obrotro.Console.CommonControls;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    public class AssignFarmsItemViewModel : ViewModelBase
    {

        private bool selected = false;
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                // Raises the notification on every set, even when the value is unchanged.
                OnPropertyChanged<bool>(() => Selected);
            }
        }

        public string FarmName
        {
            get;
            set;
        }

        public AssignFarmsItemViewModel(bool selected, string farmName)
        {
            Selected = selected;
            FarmName = farmName;
        }

        public override string ToString()
        {
            // Returns an empty string when no name is set.
            return FarmName ?? "";
        }
    }
}
