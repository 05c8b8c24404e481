using System;

namespace Obrotro.Console.CommonControls.PropertyChangedSupport
{
    /// <summary>
    /// One registered handler: the dotted property path it watches, from the listened object,
    /// and the action to run when any property on that path changes.
    /// </summary>
    internal sealed class ListenerLeaf
    {
        public ListenerLeaf(string[] path, Action action)
        {
            Path = path;
            Action = action;
        }

        public string[] Path { get; private set; }

        public Action Action { get; private set; }
    }
}
