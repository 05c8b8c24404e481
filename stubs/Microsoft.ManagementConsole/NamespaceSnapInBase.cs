// Stand-in for the MMC snap-in API's snap-in base and console (no registry serves it): the
// console shows a snap-in's modal dialogs; here it shows them as ordinary modal forms.
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    public abstract class NamespaceSnapInBase
    {
        protected NamespaceSnapInBase()
        {
            Console = new Advanced.Console();
        }

        public Advanced.Console Console { get; private set; }
    }
}

namespace Microsoft.ManagementConsole.Advanced
{
    public class Console
    {
        public DialogResult ShowDialog(Form form)
        {
            return form.ShowDialog();
        }
    }
}
