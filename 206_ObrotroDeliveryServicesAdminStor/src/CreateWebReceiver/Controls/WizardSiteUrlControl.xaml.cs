/*
 * Moves the caret to the end of the WebsitePath text box the first time the control loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.Controls
{
    /// <summary>
    /// Interaction logic for StoreLocationControl.xaml
    /// </summary>
    public partial class StoreLocationControl : UserControl
    {
        /// <summary>
        /// Keeps later Loaded events, which WPF can raise again when the control re-enters the
        /// visual tree, from moving a caret the user has placed.
        /// </summary>
        private bool positionedCaret;

        public StoreLocationControl()
        {
            InitializeComponent();
            Loaded += StoreLocationControl_Loaded;
        }

        void StoreLocationControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (positionedCaret)
                return;

            WebsitePath.Select(WebsitePath.Text.Length, 0);

            positionedCaret = true;
        }
    }
}
