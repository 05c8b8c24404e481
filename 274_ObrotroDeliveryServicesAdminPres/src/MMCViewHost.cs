using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.Presentation
{
    /// <summary>
    /// The WinForms control that a form view shows, hosting the WPF control T of the view: when the
    /// console hands the view over, T is created and handed the view in turn.
    /// </summary>
    public class MMCViewHost<T> : UserControl, IFormViewControl
        where T : System.Windows.UIElement, IFormViewControl, new()
    {
        private readonly ElementHost host = new ElementHost { Dock = DockStyle.Fill };

        public MMCViewHost()
        {
            Controls.Add(host);
        }

        /// <summary>The hosted WPF control; null until the view is handed over.</summary>
        public T HostedControl { get; private set; }

        public void Initialize(FormView view)
        {
            HostedControl = new T();
            host.Child = HostedControl;
            HostedControl.Initialize(view);
        }
    }
}
