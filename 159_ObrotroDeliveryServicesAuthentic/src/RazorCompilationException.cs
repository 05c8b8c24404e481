/*
 * Builds an exception whose message reports the errors Razor found while parsing a template. Each
 * error's message and location become one line, and the lines are merged with the template name
 * and contents into a resource format string. Unlike CSharpCompilationException, no generated
 * source is included and no errors are filtered out.
 */
namespace Obrotro.DeliveryServices.Authentication.Forms.Template
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Text;
    using Obrotro.DeliveryServices.Authentication.Forms.Template.Properties;
    using global::System.Web.Razor.Parser.SyntaxTree;

    public class RazorCompilationException : Exception
    {
        /// <summary>
        /// The message is fixed at construction. razorErrors must not be null, because its Count is
        /// read there.
        /// </summary>
        public RazorCompilationException(string templateName, string templateContents, IList<RazorError> razorErrors, Exception innerException)
            : base(GetCompilationErrorMessage(templateName, templateContents, razorErrors), innerException)
        {
        }

        public RazorCompilationException(string templateName, string templateContents, IList<RazorError> razorErrors)
            : this(templateName, templateContents, razorErrors, null)
        {
        }

        protected RazorCompilationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
        /// <summary>
        /// Creates the razor compilation error message.
        /// </summary>
        /// <param name="templateName">Name of the template.</param>
        /// <param name="templateContents">The template contents.</param>
        /// <param name="razorErrors">The razor errors.</param>
        /// <returns>Formatted error text.</returns>
        private static string GetCompilationErrorMessage(string templateName, string templateContents, IList<RazorError> razorErrors)
        {
            string errorMessage = string.Empty;
            // An empty list gives an empty error part, while the name and contents still appear in
            // the message.
            if (razorErrors.Count > 0) 
            {
                var errorMessageBuilder = new StringBuilder();
                foreach (var razorError in razorErrors) 
                {
                    // The location object is formatted into the AtLine resource through its
                    // ToString.
                    errorMessageBuilder.AppendFormat("{0} {1}{2}", razorError.Message, string.Format(Resources.AtLine, razorError.Location), Environment.NewLine);
                }

                errorMessage = errorMessageBuilder.ToString();
            }

            // Placeholders 0 to 2 receive the name, the contents and the error lines, in that
            // order.
            return string.Format(Resources.RazorCompilationErrorFormat, templateName, templateContents, errorMessage);
        }
    }
}
