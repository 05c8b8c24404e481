using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    /// <summary>
    /// Base class for PowerShell commands that provide parameters
    /// </summary>
    public abstract class PowerShellCommandBase
    {
        /// <summary>
        /// One dictionary per command instance, built once and returned by reference, so callers
        /// mutate it in place through Parameters.
        /// </summary>
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// Text that can be used to invoke command along with parameters
        /// </summary>        
        public string ParametersText
        {
            get
            {
                // The result is rebuilt on each read and reflects the current contents of
                // Parameters.
                var showCommand = new StringBuilder();
                foreach (var parameter in Parameters)
                {
                    // Each entry becomes " -Key "Value"" with the value's ToString, for example
                    // Name=abc gives " -Name "abc"". Embedded quotes are not escaped, and a null
                    // value gives empty quotes.
                    showCommand.AppendFormat(" -{0} \"{1}\"", parameter.Key, parameter.Value);
                }

                // An empty dictionary yields an empty string.
                return showCommand.ToString();
            }
        }

        /// <summary>
        /// List of parameters that are passed to caller
        /// </summary>        
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Parameters")]
        public Dictionary<string, object> Parameters
        {
            get
            {
                // The live dictionary is returned, not a copy, and the Parameters property has no
                // setter.
                return parameters;
            }
        }
    }
}
