// Stand-in for the setup engine (Obrotro.Cxmi.Core): the engine object handed to each task step, with the
// property store the steps share and the exit code the setup ends with. The engine itself is not rebuilt.
using System.Collections.Generic;
using System.Globalization;
using Obrotro.Cxmi.Common;

namespace Obrotro.Cxmi.Core
{
    public class Engine
    {
        public Engine()
        {
            PropertyStore = new Dictionary<string, string>();
            // The engine serves the registry to its steps.
            ServiceLocator.RegisterService(typeof(IRegistry), new CxmiRegistry());
        }

        /// <summary>Named values that the engine and its steps share.</summary>
        public IDictionary<string, string> PropertyStore { get; private set; }

        /// <summary>Sets the code the setup exits with and the failure text it reports ("ExitCode", "Failure").</summary>
        public void SetExitCode(int exitCode, string message)
        {
            PropertyStore["ExitCode"] = exitCode.ToString(CultureInfo.InvariantCulture);
            PropertyStore["Failure"] = message;
        }
    }
}
