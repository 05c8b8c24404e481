// Stand-in for the MMC snap-in API's snap-in base and console (no registry serves it): the
// console shows a snap-in's modal dialogs; here it shows them as ordinary modal forms.
using System;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    public abstract class NamespaceSnapInBase
    {
        /// <summary>The snap-in being created on this thread: the nodes it creates belong to it.</summary>
        [ThreadStatic]
        internal static NamespaceSnapInBase Current;

        protected NamespaceSnapInBase()
        {
            Console = new Advanced.Console();
            SmallImages = new SnapInImageList();
            LargeImages = new SnapInImageList();
            Current = this;
        }

        public Advanced.Console Console { get; private set; }

        public SnapInImageList SmallImages { get; private set; }

        public SnapInImageList LargeImages { get; private set; }

        /// <summary>Runs the method on the snap-in's thread; the console's own thread is not rebuilt, so it runs here.</summary>
        public IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            return new CompletedResult(method.DynamicInvoke(args));
        }

        /// <summary>Waits for a method that BeginInvoke started and returns what it returned.</summary>
        public object EndInvoke(IAsyncResult result)
        {
            return ((CompletedResult)result).Result;
        }

        private class CompletedResult : IAsyncResult
        {
            public CompletedResult(object result)
            {
                Result = result;
            }

            public object Result { get; private set; }

            public object AsyncState => null;

            public WaitHandle AsyncWaitHandle => new ManualResetEvent(true);

            public bool CompletedSynchronously => true;

            public bool IsCompleted => true;
        }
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

        public DialogResult ShowDialog(CommonDialog dialog)
        {
            return dialog.ShowDialog();
        }
    }
}
