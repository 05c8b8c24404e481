// The pop-up dialogs' bodies in their plainest working form (ScoutUI.PopupDialogWindow hosts them).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ScoutUI.DialogControls
{
    /// <summary>
    /// Asks for a machine's FQDN; MachineFQDN stays null unless OK is clicked on a name not known yet.
    /// </summary>
    public class AddMachine : UserControl
    {
        public string MachineFQDN { get; private set; }

        public AddMachine(HashSet<string> knownMachines)
        {
            var name = new TextBox { MinWidth = 250 };
            var ok = new Button { Content = "OK", IsDefault = true };
            ok.Click += (s, e) =>
            {
                var fqdn = name.Text.Trim();
                if (fqdn.Length > 0 && !knownMachines.Contains(fqdn))
                {
                    MachineFQDN = fqdn;
                    Window.GetWindow(this).Close();
                }
            };
            var cancel = new Button { Content = "Cancel", IsCancel = true };
            cancel.Click += (s, e) => Window.GetWindow(this).Close();
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(name);
            panel.Children.Add(ok);
            panel.Children.Add(cancel);
            Content = panel;
        }
    }

    public class AddHealthCheckMachine : AddMachine
    {
        public AddHealthCheckMachine(HashSet<string> knownMachines) : base(knownMachines) { }
    }

    /// <summary>
    /// A warning with Continue and Cancel; ContinueClicked tells which closed it.
    /// </summary>
    public class ContinueWarning : UserControl
    {
        public bool ContinueClicked { get; private set; }

        public ContinueWarning(string warning)
        {
            var ok = new Button { Content = ScoutUtil.Properties.Resources.Continue ?? "Continue" };
            ok.Click += (s, e) => { ContinueClicked = true; Window.GetWindow(this).Close(); };
            var cancel = new Button { Content = "Cancel", IsCancel = true };
            cancel.Click += (s, e) => Window.GetWindow(this).Close();
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = warning, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(ok);
            panel.Children.Add(cancel);
            Content = panel;
        }
    }

    public class RemoveManualMachine : ContinueWarning
    {
        public RemoveManualMachine() : base("Remove the machine from the list?") { }
    }

    public class ContinueTracing : ContinueWarning
    {
        public ContinueTracing() : base(ScoutUtil.Properties.Resources.WarningCollectionBack) { }
    }
}
