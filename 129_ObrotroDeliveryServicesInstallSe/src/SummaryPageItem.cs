/*
 * One line on the summary page, with a display name and an integer Level, both stored through the
 * DataModel base's Get and Set under their property names.
 */
using Obrotro.Cxmi.Common;
using Obrotro.Cxmi.XenApp.Interfaces;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    public class SummaryPageItem : DataModel
    {
        public string DisplayName
        {
            get { return Get<string>("DisplayName"); }
            set { Set<string>("DisplayName", value); }
        }

        public int Level
        {
            get { return Get<int>("Level"); }
            set { Set<int>("Level", value); }
        }
    }
}
