/*
 * One section of the summary page, with header text, subtitle text and a list of SummaryPageItem
 * entries, all stored through the DataModel base's Get and Set keyed by property name.
 */
using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class SummaryPageSection : Obrotro.DeliveryServices.Install.ServerSetup.Core.DataModel
    {
        /// <summary>
        /// Items starts as an empty collection, so callers can add entries without creating it
        /// first.
        /// </summary>
        public SummaryPageSection()
        {
            this.Items = new ObservableCollection<SummaryPageItem>();
        }

        public string HeaderText
        {
            get { return Get<string>("HeaderText"); }
            set { Set<string>("HeaderText", value); }
        }
        public string SubtitleText
        {
            get { return Get<string>("SubtitleText"); }
            set { Set<string>("SubtitleText", value); }
        }

        public ObservableCollection<SummaryPageItem> Items
        {
            get { return Get<ObservableCollection<SummaryPageItem>>("Items"); }
            set { Set<ObservableCollection<SummaryPageItem>>("Items", value); }
        }
    }
}
