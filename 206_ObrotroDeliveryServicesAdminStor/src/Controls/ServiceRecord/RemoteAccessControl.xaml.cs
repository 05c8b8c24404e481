/*
 * Code-behind for a WPF user control with no behaviour beyond building its visual tree from XAML.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.ServiceRecord
{
    /// <summary>
    /// Interaction logic for RemoteAccessControl.xaml
    /// </summary>
    public partial class RemoteAccessControl : UserControl
    {
        public RemoteAccessControl()
        {
            // Named elements declared in the XAML stay null until this call runs.
            InitializeComponent();
        }
    }
}
