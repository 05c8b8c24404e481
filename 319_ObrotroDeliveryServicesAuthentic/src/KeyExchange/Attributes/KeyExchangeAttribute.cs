using Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ServiceLocator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Attributes
{
  /// <summary>
  /// This holds one parsed entry of the key exchange header: the method name plus its name="value"
  /// parameters.
  /// </summary>
  public class KeyExchangeData
  {
    public string ExchangeMethod { get; set; }

    public Dictionary<string, string> Parameters { get; set; }
  }

  /// <summary>
  /// Filter to perform Key Exchange before allowing into an action.
  /// 
  /// Successful key exchanges set the Cipher property of the controller
  /// that the action is in.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
  public class KeyExchangeAttribute : ActionFilterAttribute
  {
    #region Constants

    /// <summary>
    /// The same header name carries the client's offers in the request and the chosen method in the
    /// response.
    /// </summary>
    public const string KeyExchangeHeaderName = "X-Obrotro-KeyExchange";

    public const string KeyExchangeHeaderMissing = "X-Obrotro-KeyExchange:HeaderMissing";

    public const string KeyExchangeMethodNotSupportedFormat =
      "KeyExchangeMethodNotSupported:{0}";

    public const string KeyExchangeParametersInvalid = "KeyExchangeParametersInvalid";

    public const string ControllerWrongType = "ServerError:ControllerWrongType";

    public const string CipherNotCreated = "ServerError:CipherNotCreated";

    #endregion // Constants

    /// <summary>
    /// Action that will be excuted when the action and this filter have been determined
    /// to run. Checks key eschange headers and fails if no header is found or one
    /// cannot be handled.
    /// </summary>
    /// <param name="filterContext"></param>
    public override void OnActionExecuting(ActionExecutingContext filterContext)
    {
      // If the header is missing, the indexer returns null, and the next check turns that into 400
      // HeaderMissing.
      string exchangeHeader = GetKeyExchangeHeader(filterContext.HttpContext.Request);

      if (string.IsNullOrEmpty(exchangeHeader))
      {
        Failed(filterContext, HttpStatusCode.BadRequest, KeyExchangeHeaderMissing);
        return;
      }

      // Entries that fail to parse are dropped. Only when none survive does the request fail with
      // KeyExchangeParametersInvalid.
      KeyExchangeData[] keyExchangeHeaders = ParseKeyExchangeHeaders(exchangeHeader);

      if (keyExchangeHeaders.Length == 0)
      {
        TraceHelper.Tracer.WriteError(
          "[KeyExchangeAttribute] Failed to find any valid key exchange headers: {0}",
          exchangeHeader);

        Failed(filterContext, HttpStatusCode.BadRequest, KeyExchangeParametersInvalid);
        return;
      }

      // Offers are tried in the order the client sent them. An unknown method is skipped, but the
      // first known method decides the outcome: it either succeeds or fails the whole request
      // without trying later offers.
      foreach (KeyExchangeData keyExchangeData in keyExchangeHeaders)
      {
        // The factory is looked up in the service locator by the exchange method name, for example
        // "ObrotroNone" for plain text.
        IKeyExchangeHandlerFactory keyExchangeFactory =
          ServiceLocation.GetInstanceOrDefault<IKeyExchangeHandlerFactory>(
            keyExchangeData.ExchangeMethod);

        if (keyExchangeFactory == null)
        {
          TraceHelper.Tracer.WriteError(
            "[KeyExchangeAttribute] Failed to find the key exchange handler factory for: {0}",
            keyExchangeData.ExchangeMethod);
          // An unregistered method does not fail the request. The loop moves on to the next offer.
          continue;
        }

        IKeyExchangeHandler keyExchangeHandler = null;

        try
        {
          keyExchangeHandler = keyExchangeFactory.Create(keyExchangeData.Parameters);
        }
        catch (Exception factoryException)
        {
          TraceHelper.Tracer.WriteError(
            "[KeyExchangeAttribute] Failed to create the key exchange handler {0}. Exception was: {1}",
            keyExchangeData.ExchangeMethod,
            factoryException);
          Failed(filterContext, HttpStatusCode.BadRequest, KeyExchangeParametersInvalid);
          return;
        }

        if (keyExchangeHandler == null)
        {
          TraceHelper.Tracer.WriteError(
            "[KeyExchangeAttribute] Failed to create the key exchange handler {0}.",
            keyExchangeData.ExchangeMethod);
          Failed(filterContext, HttpStatusCode.BadRequest, KeyExchangeParametersInvalid);
          return;
        }

        // The controller is checked only after a handler exists, so a wrong controller type
        // surfaces only once some method was recognised.
        ICipherHolder cipherHoldingController =
          filterContext.Controller as ICipherHolder;

        if (cipherHoldingController == null)
        {
          FormsProtocolLogger.LogKeyExchangeFailedControllerWrongType();
          Failed(filterContext, HttpStatusCode.InternalServerError, ControllerWrongType);
          return;
        }

        try
        {
          cipherHoldingController.Cipher = keyExchangeHandler.CreateCipher();
        }
        catch (Exception cipherException)
        {
          FormsProtocolLogger.LogKeyExchangeFailedToCreateCipher(exception: cipherException);
          Failed(filterContext, HttpStatusCode.InternalServerError, CipherNotCreated);
          return;
        }

        // The cipher is read back from the controller property instead of from a local variable,
        // so any handling in the setter is respected.
        if (cipherHoldingController.Cipher == null)
        {
          FormsProtocolLogger.LogKeyExchangeFailedToCreateCipher();
          Failed(filterContext, HttpStatusCode.InternalServerError, CipherNotCreated);
          return;
        }

        // The response header is written only after the cipher is in place.
        PutKeyExchangeResponse(filterContext, keyExchangeHandler.GetResponseHeader());

        // Returning without setting Result lets the action run.
        return;
      }

      // Reached only when no offered method has a registered factory. All offered names are
      // listed, joined by spaces, for example "KeyExchangeMethodNotSupported:A B".
      string allKeyExchanges = keyExchangeHeaders.Aggregate(
        string.Empty, 
        (current, keyExchangeData) => current + keyExchangeData.ExchangeMethod + " ").TrimEnd();

      Failed(
        filterContext,
        HttpStatusCode.BadRequest,
        string.Format(KeyExchangeMethodNotSupportedFormat, allKeyExchanges));
    }

    /// <summary>
    /// Fail with the given status code and reason
    /// </summary>
    /// <param name="filterContext">Object to set the result into</param>
    /// <param name="statusCode">Status code to return</param>
    /// <param name="reason">Reason for the failure</param>
    private static void Failed(ActionExecutingContext filterContext, HttpStatusCode statusCode, string reason)
    {
      // Setting Result stops the action from running and sends this status instead.
      filterContext.Result = new HttpStatusActionResult(statusCode)
        {
          ErrorReason = reason
        };
    }

    /// <summary>
    /// Put the response headerinto the filterContext.
    /// </summary>
    /// <param name="filterContext">The ActionContext to add the response header
    /// to.</param>
    /// <param name="response">The response header to add</param>
    private static void PutKeyExchangeResponse(ActionExecutingContext filterContext, string response)
    {
      // Headers.Add appends rather than replacing any existing value.
      filterContext.HttpContext.Response.Headers.Add(KeyExchangeHeaderName, response);
    }

    /// <summary>
    /// Get the X-Obrotro-KeyExchange header from the http request
    /// </summary>
    /// <param name="request">The request to search</param>
    /// <returns>The value of the Key Exchange header or null if it was not found</returns>
    private static string GetKeyExchangeHeader(HttpRequestBase request)
    {
      return request.Headers[KeyExchangeHeaderName];
    }

    /// <summary>
    /// Parse a single key exchange header. Example input:
    /// keyExchangeMethod foo="bar, baz,  boo!",argle="bargle"
    /// </summary>
    /// <param name="header">Header to parse. Expected to be a single header.</param>
    /// <returns>
    /// The parsed header or null if the header could not be parsed successfully
    /// </returns>
    private static KeyExchangeData ParseKeyExchangeHeader(string header)
    {
      if (header == null)
      {
        TraceHelper.Tracer.WriteError("[KeyExchangeAttribute.ParseKeyExchangeHeader] Header was null");
        return null;
      }

      header = header.Trim();

      if (header.Length == 0)
      {
        TraceHelper.Tracer.WriteError("[KeyExchangeAttribute.ParseKeyExchangeHeader] Header was empty");
        return null;
      }

      TraceHelper.Tracer.WriteVerbose("[KeyExchangeAttribute.ParseKeyExchangeHeader] Header: {0}", header);

      // The method name ends at the first space. With no space, the whole entry is the method and
      // it has no parameters.
      int splitPoint = header.IndexOf(' ');

      if (splitPoint < 0)
      {
        return new KeyExchangeData
          {
            ExchangeMethod = header,
            Parameters = new Dictionary<string, string>()
          };
      }

      string keyExchangeMethod = header.Substring(0, splitPoint).Trim();

      TraceHelper.Tracer.WriteVerbose(
        "[KeyExchangeAttribute.ParseKeyExchangeHeader] Key Exchange method: {0}",
        keyExchangeMethod);

      // The parameter text starts at the space. Parameters are separated by ';' inside one entry,
      // while entries are separated by ','.
      string[] parameters = header.Substring(splitPoint).Split(';');

      var dict = new Dictionary<string, string>();

      foreach (string parameter in parameters)
      {
        int parameterSplitPoint = parameter.IndexOf('=');

        // A fragment without '=' is skipped with a warning instead of failing the entry.
        if (parameterSplitPoint < 0)
        {
          TraceHelper.Tracer.WriteWarning(
            "[KeyExchangeAttribute.ParseKeyExchangeHeader] Parameter: {0} has no value, ignoring...",
            parameter);
          continue;
        }

        try
        {
          // The value must be exactly one double-quoted run that contains no commas, for example
          // argle="bargle". Commas have already split the entries, so a value containing a comma
          // never reaches this point intact.
          MatchCollection parameterValueRegexMatches = Regex.Matches(
            parameter.Substring(parameterSplitPoint).Trim(),
            @"=""([^,]*)""");

          if (parameterValueRegexMatches.Count == 1
            && parameterValueRegexMatches[0].Groups.Count == 2)
          {
            // NOTE: To match the specification we SHOULD handle escape characters required by
            // RFC 2616 here, but that would require us to write a secure escaper/unescaper
            // safeguarding against the quoting character, which is overkill for something
            // basically negotiation related. If you think you need it, write a STRICT
            // attack-driven parser and document its use clearly, so that your code does not
            // compromise the security of Forms Protocol.
            
            string parameterKey = parameter.Substring(0, parameterSplitPoint).Trim();
            string parameterValue = parameterValueRegexMatches[0].Groups[1].Value;

            TraceHelper.Tracer.WriteVerbose(
              "[KeyExchangeAttribute.ParseKeyExchangeHeader] Adding parameter: {0} with value: {1}",
              parameterKey,
              parameterValue);

            // A repeated key makes Add throw. The catch below logs it and keeps the first value.
            dict.Add(parameterKey, parameterValue);
          }
          else
          {
            TraceHelper.Tracer.WriteError(
              "[KeyExchangeAttribute.ParseKeyExchangeHeader] Parameter: {0} is invalid",
              parameter);
            // A single badly formed value rejects the whole entry, not just that parameter.
            return null;
          }
        }
        catch (Exception ex)
        {
          TraceHelper.Tracer.WriteError(
            "[KeyExchangeAttribute.ParseKeyExchangeHeader] Parsing Parameter: {0} failed, exception was {1}",
            parameter,
            ex);
        }
      }

      return new KeyExchangeData
        {
          ExchangeMethod = keyExchangeMethod,
          Parameters = dict
        };
    }

    /// <summary>
    /// Parse Key Exchnage Headers from the request and return those that could be
    /// sucessfully parsed.
    /// </summary>
    /// <param name="headers">Headers to parse</param>
    /// <returns>
    /// An array of successfully parseed headers. This array may be
    /// empty and is never null.
    /// </returns>
    private static KeyExchangeData[] ParseKeyExchangeHeaders(string headers)
    {
      if (headers == null)
      {
        TraceHelper.Tracer.WriteError("[KeyExchangeAttribute.ParseKeyExchangeHeaders] No headers to parse");
        return new KeyExchangeData[0];
      }

      headers = headers.Trim();

      if (headers.Length == 0)
      {
        TraceHelper.Tracer.WriteError("[KeyExchangeAttribute.ParseKeyExchangeHeaders] Headers were empty");
        return new KeyExchangeData[0];
      }

      TraceHelper.Tracer.WriteVerbose("[KeyExchangeAttribute.ParseKeyExchangeHeaders] Headers: {0}", headers);

      // This splits on every comma, including commas inside quoted values. An entry broken apart
      // this way fails to parse and is dropped.
      return headers.Split(',').Select(ParseKeyExchangeHeader).Where(data => data != null).ToArray();
    }
  }
}
