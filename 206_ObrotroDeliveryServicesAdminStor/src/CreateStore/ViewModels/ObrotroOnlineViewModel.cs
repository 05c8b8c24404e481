/*
 * Holds the three product include flags and the chosen GoToMeetingOption, raising PropertyChanged
 * so bound controls update, including the derived AtLeastOneProductIncluded.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class ObrotroOnlineViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Option starts as Auto, and all include flags start false, so AtLeastOneProductIncluded
        /// starts false.
        /// </summary>
        public ObrotroOnlineViewModel()
        {
            Option = GoToMeetingOption.Auto;
        }

        private bool includeGoToMeeting;
        /// <summary>
        /// Each include setter also raises AtLeastOneProductIncluded, because that property is
        /// computed from the three flags and has no notification of its own; the equality check
        /// suppresses events for unchanged values.
        /// </summary>
        public bool IncludeGoToMeeting
        {
            get { return includeGoToMeeting; }
            set
            {
                if (includeGoToMeeting != value)
                {
                    includeGoToMeeting = value;
                    OnPropertyChanged("AtLeastOneProductIncluded");
                    OnPropertyChanged("IncludeGoToMeeting");
                }
            }
        }

        private bool includeGoToWebinar;
        public bool IncludeGoToWebinar
        {
            get { return includeGoToWebinar; }
            set
            {
                if (includeGoToWebinar != value)
                {
                    includeGoToWebinar = value;
                    OnPropertyChanged("AtLeastOneProductIncluded");
                    OnPropertyChanged("IncludeGoToWebinar");
                }
            }
        }

        private bool includeGoToTraining;
        public bool IncludeGoToTraining
        {
            get { return includeGoToTraining; }
            set
            {
                if (includeGoToTraining != value)
                {
                    includeGoToTraining = value;
                    OnPropertyChanged("AtLeastOneProductIncluded");
                    OnPropertyChanged("IncludeGoToTraining");
                }
            }
        }

        public bool AtLeastOneProductIncluded
        {
            get { return IncludeGoToMeeting || IncludeGoToWebinar || IncludeGoToTraining; }
        }

        private GoToMeetingOption option;
        public GoToMeetingOption Option
        {
            get { return option; }
            set
            {
                if (option != value)
                {
                    option = value;
                    OnPropertyChanged("Option");
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the handler to a local first, so a subscriber removed on another thread between
        /// the null check and the call cannot cause a null reference.
        /// </summary>
        protected void OnPropertyChanged([Localizable(false)]string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
