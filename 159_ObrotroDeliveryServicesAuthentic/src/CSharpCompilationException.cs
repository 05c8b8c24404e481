/*
 * Builds an exception whose message reports a failed C# compilation of a template. The template
 * name, its contents, the generated source and each compiler error that is not a warning (with its
 * line) are merged into one resource format string before the base Exception constructor runs.
 */
namespace Obrotro.DeliveryServices.Authentication.Forms.Template
{
    using System;
    using System.CodeDom.Compiler;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;
    using Obrotro.DeliveryServices.Authentication.Forms.Template.Properties;

    public class CSharpCompilationException : Exception
    {
        /// <summary>
        /// The message is computed inside the base-constructor call, so it is fixed at
        /// construction. compilerErrors must not be null, because its HasErrors is read there.
        /// </summary>
        public CSharpCompilationException(string templateName, string templateContents, string sourceCode, CompilerErrorCollection compilerErrors, Exception innerException)
            : base(GetCompilationErrorMessage(templateName, templateContents, sourceCode, compilerErrors), innerException)
        {
        }

        /// <summary>
        /// Builds the same message with no inner exception.
        /// </summary>
        public CSharpCompilationException(string templateName, string templateContents, string sourceCode, CompilerErrorCollection compilerErrors)
            : this(templateName, templateContents, sourceCode, compilerErrors, null)
        {
        }

        /// <summary>
        /// The serialization constructor restores the stored message rather than rebuilding it from
        /// errors.
        /// </summary>
        protected CSharpCompilationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
        /// <summary>
        /// Creates the compilation error message.
        /// </summary>
        /// <param name="templateName">Name of the template.</param>
        /// <param name="templateContents">The template contents.</param>
        /// <param name="sourceCode">The source compilation source code.</param>
        /// <param name="compilerErrors">The compiler errors.</param>
        /// <returns>Formatted error text.</returns>
        private static string GetCompilationErrorMessage(string templateName, string templateContents, string sourceCode, CompilerErrorCollection compilerErrors)
        {
            string errorMessage = string.Empty;
            // HasErrors is false when the collection holds only warnings. The error part then
            // stays empty, while the name, contents and source still appear.
            if (compilerErrors.HasErrors)
            {
                // Warnings are dropped here, so a collection with two errors and three warnings
                // yields two lines.
                var errors = (from CompilerError error in compilerErrors
                              where !error.IsWarning
                              select error).ToList();

                var errorMessageBuilder = new StringBuilder();
                foreach (var compilerError in errors) 
                {
                    // Each line is the error text, a space, the AtLine resource filled with the
                    // line number, then a newline.
                    errorMessageBuilder.AppendFormat("{0} {1}{2}", compilerError.ErrorText, string.Format(Resources.AtLine, compilerError.Line), Environment.NewLine);
                }

                errorMessage = errorMessageBuilder.ToString();
            }

            // Placeholders 0 to 3 receive the name, the contents, the source and the joined error
            // lines, in that order.
            return string.Format(Resources.TemplateCompilationErrorFormat, templateName, templateContents, sourceCode, errorMessage);
        }
    }
}
