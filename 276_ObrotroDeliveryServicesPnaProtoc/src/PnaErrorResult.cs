namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    using System.Collections.Generic;
    using System.Net;
    using System.Web.Mvc;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

    /// <summary>
    /// Represents a error result for the PNA protocol.
    /// Just outputs a 500 on its own but allows extra diagnostic headers to be added - which is
    /// used when the Sp claims to support PNA.
    /// </summary>
    public class PnaErrorResult : HttpStatusActionResult
    {
        /// <summary>
        /// Header names the client reads for diagnostics alongside the 500 status.
        /// </summary>
        private const string DpErrorIdHeader = "DPErrorId";
        private const string DpErrorHeader = "DPError";
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Initializes a new instance of the <see cref="PnaErrorResult" /> class.
        /// </summary>
        public PnaErrorResult()
            :base(HttpStatusCode.InternalServerError)
        {
            // Always created here and the setter is private, so AdditionalHeaders is never null
            // and callers can add to it directly.
            this.AdditionalHeaders = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets or sets the error ID - used if the SP advertises support for Pna
        /// </summary>
        public string ErrorId { get; set; }

        /// <summary>
        /// Gets or sets the error text user - used if the SP advertises support for Pna
        /// </summary>
        public string ErrorText { get; set; }

        /// <summary>
        /// Gets additional headers which could be used by the client
        /// </summary>
        public Dictionary<string, string> AdditionalHeaders { get; private set; }

        /// <summary>
        /// Enables processing of the result of an action method by a custom type that inherits from the <see cref="T:System.Web.Mvc.ActionResult"/> class.
        /// </summary>
        /// <param name="context">The context in which the result is executed. The context information includes the controller, HTTP content, request context, and route data.</param>
        public override void ExecuteResult(ControllerContext context)
        {
            tracer.WriteVerbose("PNA Error Result ID:{0} Text:'{1}'", this.ErrorId ?? "", this.ErrorText ?? "");

            // Add in extra headers.  Note that this not restritced to just PNA as possibly this could be used
            // for other things too (can be modified to do so if desired)
            var headers = this.AdditionalHeaders;

            // Add in the error ID and error text as headers.  This is is not conformant to the spec
            // but useful for diagnostics
            if (!string.IsNullOrEmpty(this.ErrorId))
            { 
                headers[PnaErrorResult.DpErrorIdHeader] = this.ErrorId;
                headers[PnaErrorResult.DpErrorHeader] = this.ErrorText ?? string.Empty;
            }

            // The null test cannot fail after the constructor. The count test skips touching the
            // response when there is nothing to add.
            if (headers != null && headers.Count > 0)
            {
                // Add headers to response
                var resp = context.HttpContext.Response;
                foreach (var hdr in headers)
                {
                    tracer.WriteVerbose("PNA Error Result Header {0} = '{1}'", hdr.Key, hdr.Value);
                    // Headers are added before the base result runs, so they are in place when it
                    // writes the 500 status.
                    resp.AddHeader(hdr.Key, hdr.Value);
                }
            }
            
            // Carry on with base functionality
            base.ExecuteResult(context);
        }
    }
}
