/*
 * Main installer window. Its constructor resolves a GuiModel from the Unity container as the data
 * context and forwards the host's message box requests to WPF message boxes on the UI thread. It
 * also loads the EULA RTF into a resource, and on load hides the self-extractor's please-wait
 * window. When the model reports it was cancelled or exited, the window reads reboot flags from
 * the engine's property store, may offer a reboot and may start the admin console, then closes
 * itself. The _windowClosing flag coordinates that path with the Closing handler so the two do not
 * run into each other.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Documents;
using Obrotro.Cxmi.Common;
using Obrotro.DeliveryServices.Install.ServerSetup.UserInterface;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.DeliveryServices.Install.Tools.Shared.WindowManager;
using Microsoft.Practices.Unity;
using System.Windows.Controls;


namespace Obrotro.DeliveryServices.Install.ServerSetup
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IHaveResources
    {
        /// <summary>
        /// Command-line parameter that stops the admin console from being started after exit.
        /// </summary>
        private const string NoAdminConsoleArgument = "noconsole";
        /// <summary>
        /// Engine property store keys read when the run ends. RebootPending counts when it equals
        /// "1", and each RetVal key counts when it equals "0". ExitCode marks pass-through mode
        /// when it equals "999".
        /// </summary>
        private const string RebootPending = "RebootPending";
        private const string RetValCreateObrotroStoreFrontAdministrators = "RetVal.CreateObrotroStoreFrontAdministrators";
        private const string RetValAddAccountLocalSystemToGalretiaSFAdministrators = "RetVal.AddLocalSystemToGalretiaSFAdministrators";
        private const string RetValAddMembersGalretiaCMToGalretiaSFAdministrators = "RetVal.AddMembersGalretiaCMToGalretiaSFAdministrators";
        private const string RetValAddMembersAdminsToGalretiaSFAdministrators = "RetVal.AddMembersAdminsToGalretiaSFAdministrators";
        /// <summary>
        /// Command-line parameter that suppresses the reboot prompt. It is written as
        /// MainWindow.silent below because a local variable there has the same name.
        /// </summary>
        private const string silent = "silent";
        /// <summary>
        /// HKLM subkey and value name that DSConsoleHelper reads to find the admin console path.
        /// </summary>
        private const string DSMgmtRegistryKey = @"SOFTWARE\Obrotro\DeliveryServicesManagement";
        private const string DSAdminConsoleLocationRegistryValue = @"AdminMscFileLocation";
        private const string ExitCode = "ExitCode";

        private readonly ICxmiEngine _engine;
        /// <summary>
        /// True while a close is under way, so the model's PropertyChanged handler does not run the
        /// end-of-run steps or call Close again.
        /// </summary>
        private bool _windowClosing;

        public MainWindow(IUnityContainer container)
        {
            // Registered before anything else is resolved, so any later resolution that asks for
            // IHaveResources receives this window.
            container.RegisterInstance<IHaveResources>(this);
            _engine = container.Resolve<ICxmiEngine>();
            
            // Loads the XAML first; the steps below then set the title, data context and EULA
            // resource on the built window.
            InitializeComponent();

            Title = CxmiResourceManager.GetString("ObrotroServerRoles");

            InitializeViewModel(container);
            InitializeMessageBoxHandler(container);

            // Named string registration made in Main.CxmiStart; it may be empty.
            var eulaPath = (string)container.Resolve(typeof(string), "EulaPath");
            LoadEula(eulaPath);

            // Once the window is shown, the self-extractor's please-wait window is hidden and
            // focus is handed to this window through WindowManager.
            Loaded += (sender, args) =>
            {
                DSConsoleHelper.ClosePleaseWaitDialog();
                WindowManager.FocusWindow(this);
            };

            // Unless the model is both cancelled and finished, closing asks the model to cancel.
            // The window may close only if IsCancelled is true afterwards; otherwise the close is
            // vetoed and _windowClosing drops back to false. The flag is set before Cancel so that
            // an IsCancelled change raised during Cancel does not start the end-of-run path and a
            // second Close.
            Closing += (sender, args) =>
            {
                _windowClosing = true;

                if (!ViewModel.IsCancelled || !ViewModel.Finished)
                {
                    ViewModel.Cancel();
                    args.Cancel = !ViewModel.IsCancelled;
                    _windowClosing = ViewModel.IsCancelled;
                }
            };
        }

        private void InitializeMessageBoxHandler(IUnityContainer container)
        {
            ICxmiContext microsoftRolesCommand = container.Resolve<ICxmiContext>();

            // A request raised on the UI thread is shown directly. Any other thread is marshalled
            // through Dispatcher.Invoke, which blocks the caller until the user answers, so
            // e.Result is set before the raising code continues.
            microsoftRolesCommand.OnMessageBox += (sender, e) =>
            {
                if (Dispatcher.CheckAccess())
                {
                    e.Result = ShowMessageBox(e);
                }
                else
                {
                    e.Result = (CxmiMessageBoxResult)Dispatcher.Invoke((Func<CxmiMessageBoxResult>)(() => ShowMessageBox(e)));
                }
            };
        }

        private CxmiMessageBoxResult ShowMessageBox(CxmiMessageBoxEventArgs e)
        {
            // The host's button type and icon are mapped to their WPF equivalents, and the WPF
            // answer is mapped back to the host's result type.
            var result = MessageBox.Show(e.Message, e.Title, GetMessageBoxButton(e.MessageType), GetMessageBoxIcon(e.Icon));
            return GetCxmiMessageBoxResult(result);
        }

        /// <summary>
        /// Any message type outside these four cases falls back to a single OK button.
        /// </summary>
        private static MessageBoxButton GetMessageBoxButton(CxmiMessageBoxType messageType)
        {
            switch (messageType)
            {
                case CxmiMessageBoxType.Ok:
                    return MessageBoxButton.OK;
                case CxmiMessageBoxType.OkCancel:
                    return MessageBoxButton.OKCancel;
                case CxmiMessageBoxType.YesNo:
                    return MessageBoxButton.YesNo;
                case CxmiMessageBoxType.YesNoCancel:
                    return MessageBoxButton.YesNoCancel;
            }

            return MessageBoxButton.OK;
        }

        /// <summary>
        /// Error, Warning and Information map directly; any other icon is shown as Information.
        /// </summary>
        private static MessageBoxImage GetMessageBoxIcon(CxmiMessageBoxIcon icon)
        {
            switch (icon)
            {
                case CxmiMessageBoxIcon.Error:
                    return MessageBoxImage.Error;
                case CxmiMessageBoxIcon.Warning:
                    return MessageBoxImage.Warning;
                case CxmiMessageBoxIcon.Information:
                    return MessageBoxImage.Information;
            }

            return MessageBoxImage.Information;
        }

        /// <summary>
        /// MessageBoxResult values without a matching case fall through to None.
        /// </summary>
        private static CxmiMessageBoxResult GetCxmiMessageBoxResult(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.Cancel:
                    return CxmiMessageBoxResult.Cancel;
                case MessageBoxResult.No:
                    return CxmiMessageBoxResult.No;
                case MessageBoxResult.None:
                    return CxmiMessageBoxResult.None;
                case MessageBoxResult.OK:
                    return CxmiMessageBoxResult.Ok;
                case MessageBoxResult.Yes:
                    return CxmiMessageBoxResult.Yes;
            }

            return CxmiMessageBoxResult.None;
        }

        private void InitializeViewModel(IUnityContainer container)
        {
            // Resolved through the container so its dependencies are injected; the same instance
            // becomes the DataContext at the end of this method.
            ViewModel = (GuiModel) container.Resolve<GuiModel>();

            // Runs the end-of-run path only when IsCancelled turns true or Exited turns true.
            // Other property changes, and changes back to false, are ignored.
            ViewModel.PropertyChanged += (sender, args) =>
            {
                if ((args.PropertyName == "IsCancelled" && ViewModel.IsCancelled) ||
                    (args.PropertyName == "Exited" && ViewModel.Exited))
                {
                    // Skipped when the window is already closing, so a close started from the
                    // Closing handler neither prompts for a reboot nor starts the console.
                    if (!_windowClosing)
                    {
                        var commandLine = (CxmiCommandLine) container.Resolve<CxmiCommandLine>();

                        var noConsole = commandLine.IsParameterSet(NoAdminConsoleArgument);
                        Trace.WriteLine(string.Format("Command line NoConsole: {0}", noConsole));
						var silent = commandLine.IsParameterSet(MainWindow.silent);
                        Trace.WriteLine(string.Format("Command line silent: {0}", silent));
                        string rebootPendingValue;
                        var rebootPending = false;
                        // Each store key is checked with TryGetValue first, so a missing key
                        // leaves its flag false instead of throwing.
                        if (_engine.PropertyStore.TryGetValue(RebootPending, out rebootPendingValue))
                        {
                            rebootPending = (_engine.PropertyStore[RebootPending] == "1");
                            CxmiLog.Instance.Write(LogCategory.Information, "Property store: RebootPending: {0}", rebootPendingValue);
                        }

                        string retValCreateObrotroStoreFrontAdministratorsValue;
                        var retValCreateObrotroStoreFrontAdministrators = false;
                        if (_engine.PropertyStore.TryGetValue(RetValCreateObrotroStoreFrontAdministrators, out retValCreateObrotroStoreFrontAdministratorsValue))
                        {
                            retValCreateObrotroStoreFrontAdministrators = (_engine.PropertyStore[RetValCreateObrotroStoreFrontAdministrators] == "0");
                            CxmiLog.Instance.Write(LogCategory.Information, "Property store: RetVal.CreateObrotroStoreFrontAdministrators: {0}", retValCreateObrotroStoreFrontAdministratorsValue);
                        }

                        string retValAddAccountLocalSystemToGalretiaSFAdministratorsValue;
                        var retValAddAccountLocalSystemToGalretiaSFAdministrators = false;
                        if (_engine.PropertyStore.TryGetValue(RetValAddAccountLocalSystemToGalretiaSFAdministrators, out retValAddAccountLocalSystemToGalretiaSFAdministratorsValue))
                        {
                            retValAddAccountLocalSystemToGalretiaSFAdministrators = (_engine.PropertyStore[RetValAddAccountLocalSystemToGalretiaSFAdministrators] == "0");
                            CxmiLog.Instance.Write(LogCategory.Information, "Property store: RetVal.AddLocalSystemToGalretiaSFAdministratorsr: {0}", retValAddAccountLocalSystemToGalretiaSFAdministratorsValue);
                        }

                        string retValAddMembersGalretiaCMToGalretiaSFAdministratorsValue;
                        var retValAddMembersGalretiaCMToGalretiaSFAdministrators = false;
                        if (_engine.PropertyStore.TryGetValue(RetValAddMembersGalretiaCMToGalretiaSFAdministrators, out retValAddMembersGalretiaCMToGalretiaSFAdministratorsValue))
                        {
                            retValAddMembersGalretiaCMToGalretiaSFAdministrators = (_engine.PropertyStore[RetValAddMembersGalretiaCMToGalretiaSFAdministrators] == "0");
                            CxmiLog.Instance.Write(LogCategory.Information, "Property store: RetVal.AddMembersGalretiaCMToGalretiaSFAdministrators: {0}", retValAddMembersGalretiaCMToGalretiaSFAdministratorsValue);
                        }

                        string retValAddMembersAdminsToGalretiaSFAdministratorsValue;
                        var retValAddMembersAdminsToGalretiaSFAdministrators = false;
                        if (_engine.PropertyStore.TryGetValue(RetValAddMembersAdminsToGalretiaSFAdministrators, out retValAddMembersAdminsToGalretiaSFAdministratorsValue))
                        {
                            retValAddMembersAdminsToGalretiaSFAdministrators = (_engine.PropertyStore[RetValAddMembersAdminsToGalretiaSFAdministrators] == "0");
                            CxmiLog.Instance.Write(LogCategory.Information, "Property store: RetVal.AddMembersAdminsToGalretiaSFAdministrators: {0}", retValAddMembersAdminsToGalretiaSFAdministratorsValue);
                        }

                        string exitCodeValue;
                        var wasPassThroughMode = false;
                        // ExitCode "999" sets wasPassThroughMode. That suppresses the prompt
                        // caused by the RetVal flags, but not the prompt caused by RebootPending.
                        if (_engine.PropertyStore.TryGetValue(ExitCode, out exitCodeValue))
                        {
                            wasPassThroughMode = (_engine.PropertyStore[ExitCode] == "999");
                            CxmiLog.Instance.Write(LogCategory.Information, "Property store: ExitCode: {0}", exitCodeValue);
                        }
                        
                        
                        // Bitwise | binds tighter than &&, and && binds tighter than ||. This
                        // reads as rebootPending || ((any RetVal flag) && !wasPassThroughMode).
                        // Example: RebootPending "0", RetVal.CreateObrotroStoreFrontAdministrators
                        // "0" and ExitCode "999" give false || (true && false), so there is no
                        // prompt.
                        if (rebootPending ||
                            retValCreateObrotroStoreFrontAdministrators | retValAddAccountLocalSystemToGalretiaSFAdministrators | retValAddMembersGalretiaCMToGalretiaSFAdministrators |
                            retValAddMembersAdminsToGalretiaSFAdministrators && !wasPassThroughMode)
                        {
							// Silent mode skips the prompt entirely, so no reboot is started even
							// when one is needed.
							if (!silent)
							{
								// The default button is No, so pressing Enter declines the reboot.
								MessageBoxResult messageBoxResult = MessageBox.Show(CxmiResourceManager.GetString("RebootRequired"), CxmiResourceManager.GetString("Reboot"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

								if (messageBoxResult == MessageBoxResult.Yes)
								{
									CxmiLog.Instance.Write(LogCategory.Information, "The machine will be rebooted to complete the installation.");

									// Restarts (/r) immediately (/t 0) and forces running
									// applications to close (/f). Process.Start returns at once,
									// and this window's own Close still runs below.
									var processStartInfo = new ProcessStartInfo("shutdown.exe", "/r /f /t 0")
									{
										UseShellExecute = true,
										ErrorDialog = false,
										WindowStyle = ProcessWindowStyle.Normal
									};

									Process.Start(processStartInfo);
								}
								else
								{
									CxmiLog.Instance.Write(LogCategory.Information, "The user chose not to reboot the system.");
								}
							}
                        }

                        // The console starts only on a normal exit: Exited is true, the model is
                        // not cancelled and noconsole was not given. LaunchDSAdminConsole then
                        // applies its own further checks.
                        if (!noConsole && !ViewModel.IsCancelled && ViewModel.Exited)
                        {
                            DSConsoleHelper.LaunchDSAdminConsole(ViewModel);
                        }

                        // Close raises Closing, which sets _windowClosing. If the model is
                        // cancelled but not finished, that handler calls Cancel once more.
                        Close();
                    }
                }
            };

            DataContext = ViewModel;
        }

        /// <summary>
        /// Loads the EULA into the MainWindow's resources.
        /// </summary>
        private void LoadEula(string eulaRtfPath)
        {
            FlowDocument flowDoc = new FlowDocument();

            // No path or a missing file leaves the document empty, so the EulaDocument resource is
            // added in every case.
            if (!string.IsNullOrEmpty(eulaRtfPath) && File.Exists(eulaRtfPath))
            {
                // A TextRange spanning the whole empty document; Load with DataFormats.Rtf
                // replaces that range with the file's RTF content.
                TextRange textRange = new TextRange(flowDoc.ContentStart, flowDoc.ContentEnd);

                // Opened read-only, and the stream is disposed as soon as the content has loaded.
                using (FileStream stream = File.Open(eulaRtfPath, FileMode.Open, FileAccess.Read))
                {
                    textRange.Load(stream, DataFormats.Rtf);
                }
            }

            Resources.Add("EulaDocument", flowDoc);
        }

        public GuiModel ViewModel { get; set; }

        public object GetResource(string key)
        {
            // An unknown key gives null rather than an exception.
            return Resources.Contains(key) ? Resources[key] : null;
        }

        /// <summary>
        /// Static helpers that hide the self-extractor window through Win32 and start the admin
        /// console.
        /// </summary>
        private static class DSConsoleHelper
        {
            /// <summary>
            /// Win32 ShowWindow command value that hides a window.
            /// </summary>
            private const int SW_HIDE = 0;

            /// <summary>
            /// FindWindow with a null class-name pointer matches a top-level window by its caption
            /// alone.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "FindWindow")]
            private static extern IntPtr FindWindowByCaption(IntPtr zeroOnly, string lpWindowName);

            [DllImport("user32.dll", SetLastError = true)]
            static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

            public static void LaunchDSAdminConsole(GuiModel guiModel)
            {
                // if a role or feature that is not yet installed is selected,
                // then don't launch the admin console.
                bool atLeastOneNewRoleOrFeatureSelected = guiModel.SelectedRoles.Where(roleViewModel =>
                    !roleViewModel.IsInstalled || roleViewModel.SelectedFeatures.Where(feature => !feature.IsInstalled).Count() > 0
                ).Count() > 0;

                // Example: one selected role is installed, but one of its selected features is
                // not, so the flag is true and nothing is started. The method continues only when
                // every selected role and all of their selected features are already installed.
                if (atLeastOneNewRoleOrFeatureSelected)
                {
                    return;
                }

                string dsAdminConsoleLocation = null;

                // A missing key or value leaves the location null, and nothing is started.
                using (var dsRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(DSMgmtRegistryKey))
                {
                    if (dsRegKey != null)
                    {
                        dsAdminConsoleLocation =
                            (string)dsRegKey.GetValue(DSAdminConsoleLocationRegistryValue, null);
                    }
                }

                if (dsAdminConsoleLocation == null)
                {
                    return;
                }

                // UseShellExecute lets the registry path name a document as well as an executable,
                // opened through its file association. With ErrorDialog false, a start failure
                // surfaces as an exception rather than a system dialog.
                var processStartInfo = new ProcessStartInfo(dsAdminConsoleLocation)
                {
                    UseShellExecute = true,
                    ErrorDialog = false,
                    WindowStyle = ProcessWindowStyle.Normal
                };

                Process.Start(processStartInfo);

            }

            public static void ClosePleaseWaitDialog()
            {
                // The window is looked up by the exact localized caption stored under the
                // DSSelfExtractorWindowTitle resource key.
                var title = CxmiResourceManager.GetString(DSSelfExtractorWindowTitle);
                var selfExtractorWindow = FindWindowByCaption(IntPtr.Zero, title);
                TryHideWindow(selfExtractorWindow);
            }

            private static void TryHideWindow(IntPtr hWnd)
            {
                // A zero handle means no window matched the caption, so nothing is hidden.
                if (hWnd != IntPtr.Zero)
                {
                    ShowWindow(hWnd, SW_HIDE);
                }
            }
        }
        
        /// <summary>
        /// Resource key of the self-extractor window caption, used by
        /// DSConsoleHelper.ClosePleaseWaitDialog.
        /// </summary>
        private const string DSSelfExtractorWindowTitle = "SelfExtractorPleaseWaitTitle";

    }
}
