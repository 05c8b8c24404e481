namespace Obrotro.DeliveryServices.Security.ObneZo
{
    using System;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Security.ObneZo.Helpers;

    /// <summary>
    /// The not possible to authenticate action result. If the exception passed through in the constructor is null no logging to the windows event log is writted
    /// </summary>
    public class NotPossibleToAuthenticateActionResult : ActionResult
    {
        /// <summary>
        /// The inner exception details.
        /// </summary>
        private readonly Exception inner;

        /// <summary>
        /// Initialises a basic <see cref="NotPossibleToAuthenticateActionResult"/> 
        /// that will not write to the windows logs.
        /// </summary>
        public NotPossibleToAuthenticateActionResult()
        {
            this.inner = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotPossibleToAuthenticateActionResult"/> class.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public NotPossibleToAuthenticateActionResult(Exception exception)
        {
            this.inner = exception;
        }

        /// <summary>
        /// Represents a result that sets the response status code to show that it was not possible to authenticate the request and will write to the windows log if the <paramref name="context"/> is not null and the inner exception isn't null.
        /// </summary>
        /// <param name="context">
        /// The context of the controller.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the <paramref name="context"/> is null.
        /// </exception>
        public override void ExecuteResult(ControllerContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (context.HttpContext == null || context.HttpContext.Response == null)
            {
                return;
            }

            // 500: Internal server error.
            context.HttpContext.Response.StatusCode =
                (int)System.Net.HttpStatusCode.InternalServerError;

            ObneZoLogger.LogAuthenticationNotPossible(this.inner);
        }
    }
}
