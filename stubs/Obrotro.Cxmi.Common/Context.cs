// Stand-in for the setup engine's plug-in context (Obrotro.Cxmi.Common): what the engine hands a
// setup screen when it starts it (the engine, its message-box requests and cancellation), and the
// engine members those screens call. The engine itself (the installer host) implements these.
using System;
using System.Collections.Generic;

namespace Obrotro.Cxmi.Common
{
    public enum CxmiMessageBoxType
    {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel
    }

    public enum CxmiMessageBoxIcon
    {
        None,
        Information,
        Warning,
        Error
    }

    public enum CxmiMessageBoxResult
    {
        None,
        Ok,
        Cancel,
        Yes,
        No
    }

    /// <summary>A question the engine asks through the screen; the screen sets Result.</summary>
    public partial class CxmiMessageBoxEventArgs : EventArgs
    {
        public string Message { get; set; }
        public string Title { get; set; }
        public CxmiMessageBoxType MessageType { get; set; }
        public CxmiMessageBoxIcon Icon { get; set; }
        public CxmiMessageBoxResult Result { get; set; }
    }

    public partial interface ICxmiContext
    {
        ICxmiEngine Engine { get; }
        event EventHandler<CxmiMessageBoxEventArgs> OnMessageBox;
        /// <summary>Tells the engine that the setup was cancelled or its screen has gone.</summary>
        void Cancel();
    }

    public partial interface ICxmiEngine
    {
        /// <summary>Every package the engine knows: role groups, roles, features and prerequisites.</summary>
        IEnumerable<IPackage> Packages { get; }
        /// <summary>Installs one package; throws when the engine cannot run it.</summary>
        void InstallPackage(IPackage package);
        /// <summary>Tells the engine's listeners that the named event happened.</summary>
        void BroadcastEvent(string eventName);
    }
}
