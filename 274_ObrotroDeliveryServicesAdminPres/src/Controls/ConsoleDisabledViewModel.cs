/*
 * A plain settable holder with no change notification, so bindings do not see edits made after
 * they have read a value. The constructor sets the Information icon and a default message from
 * resources, and IsDisabled is always true.
 */
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    public class ConsoleDisabledViewModel
    {
        public ConsoleDisabledViewModel()
        {
            Icon = Icon.Information;
            Message = Resources.ConsoleDisabled_DefaultMessage;
        }

        public bool IsDisabled
        {
            get { return true; }
        }

        public string Title { get; set; }

        public string Message { get; set; }

        public Icon Icon { get; set; }

        public ICommand Command { get; set; }
    }
}
