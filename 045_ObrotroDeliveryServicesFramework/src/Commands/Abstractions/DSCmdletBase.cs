using System.Management.Automation;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Diagnostics;

namespace Obrotro.DeliveryServices.Framework.Commands.Abstractions
{
    /// <summary>
    /// Cmdlet base class.
    /// </summary>
    public abstract class DSCmdletBase : PSCmdlet
    {
        /// <summary>
        /// Create <see cref="CmdletTracer"/> object.
        /// </summary>
        /// <returns>Instance of <see cref="CmdletTracer"/>.</returns>
        protected CmdletTracer CreateCmdletTracer()
        {
            // The tracer writes under the registry's log path, so the registry must be reachable
            // when this is called.
            return new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this);
        }

        /// <summary>
        /// Create <see cref="CmdletTracer"/> object with target.
        /// </summary>
        /// <param name="target">Cmdlet target.</param>
        /// <returns>Instance of <see cref="CmdletTracer"/>.</returns>
        protected CmdletTracer CreateCmdletTracer(string target)
        {
            return new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this, target);
        }

        /// <summary>
        /// Returns a concatenated name of a cmdlet. Typically used to appened with a short cmdlet name to match full name of a cmdlet e.g. Add(short) + Feature(short) = Add-Feature(complete)
        /// </summary>
        /// <remarks>
        /// Cmdlet names are a concatenation of verb name and noun name. e.g. Add-Feature. Cmdlet classes are defined by a special attribute containing both. At some points it is more convenient to obtain the cmdlet name as a string.
        /// </remarks>
        /// <param name="verb">verb name</param>
        /// <param name="noun">noun name</param>
        /// <returns>composite cmdletname</returns>
        protected static string GetCmdletName(string verb, string noun)
        {
            // Produces the verb-noun form, e.g. "Add" and "Feature" give "Add-Feature".
            return string.Format("{0}-{1}", verb, noun);
        }

        /// <summary>
        /// Trace a line.
        /// </summary>
        /// <param name="formatter">a format string.</param>
        /// <param name="args">any applicable arguments to the format string..</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Do not want to fail if tracing fail")]
        protected static void TraceLine([Localizable(false)]string formatter, params object[] args)
        {
            Trace.WriteLine(string.Format(formatter, args));
        }

        /// <summary>
        /// Provide Write-Verbose support for Cmdlets. is the same as WriteVerbose except it supports StringFormats (i.e same as string.format)
        /// </summary>
        /// <param name="formatter">a format string</param>
        /// <param name="args">any applicable arguments to the format string</param>
        protected void WriteVerbose([Localizable(false)]string formatter, params object[] args)
        {
            string message = string.Format(formatter, args);
            base.WriteVerbose(message);
        }

        /// <summary>
        /// Provide Write-Warning support for Cmdlets. is the same as WriteWarning except it supports StringFormats (i.e same as string.format)
        /// </summary>
        /// <param name="formatter">a format string</param>
        /// <param name="args">any applicable arguments to the format string</param>
        protected void WriteWarning([Localizable(false)]string formatter, params object[] args)
        {
            string message = string.Format(formatter, args);
            base.WriteWarning(message);
        }
    }
}
