using Obrotro.Console.CommonControls;


namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings
{
    public class ListItemBase : ViewModelBase
    {
        public string Name { get; set; }

        /// <summary>
        /// Gives templates a Type to select on, so each item subclass can be drawn differently.
        /// </summary>
        public System.Type DataType { get { return GetType(); } }
    }

    public class ControllerItem : ListItemBase
    {
        private bool isAggregated;
        public bool IsAggregated
        {
            get { return isAggregated; }
            set
            {
                isAggregated = value;
                OnPropertyChanged(() => IsAggregated);
            }
        }

        /// <summary>
        /// Hides the base property so bindings see a plain bool; a null base value reads as false.
        /// </summary>
        public new bool IsChecked
        {
            get { return base.IsChecked == true; }
            set
            {
                // The event is raised only on a real change, so repeated sets do not fire extra
                // notifications.
                if (base.IsChecked != value)
                {
                    base.IsChecked = value;
                    OnPropertyChanged(() => IsChecked);
                }
            }
        }

        public string Description { get; set; }

        public override string ToString()
        {
            // Returns an empty string for a null name so that display and text search do not
            // break.
            return Name ?? "";
        }
    }

    // An item that appears in a list saying that no elements are present.
    // May or may not be included in a list of controllers, depending on the list's contents.
    public class NoneItem : ListItemBase
    {
        public bool IsIncluded { get; set; }
    }

    // An item that appears in the list as a divider
    public class TitleItem : ListItemBase
    {
    }

}
