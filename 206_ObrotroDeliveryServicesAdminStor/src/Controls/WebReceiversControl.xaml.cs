/*
 * Code-behind for the web receivers XAML control; it holds no logic of its own, and the
 * constructor only loads the markup through InitializeComponent.
 */
using System.Windows;

using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;

using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls
{
    /// <summary>
    /// Interaction logic for WebReceiversControl.xaml
    /// </summary>
    public partial class WebReceiversControl
    {
        public WebReceiversControl()
        {
            InitializeComponent();
        }
    }
}
