/*
 * Reads the four SmartAccess request headers and checks their signature against a configured
 * trusted certificate. On success it stores the decoded conditions and farm as AccessConditions on
 * the WING context. ProcessAccessConditions returns without change when no trust entries exist or
 * none of the headers is present. Otherwise the data header supplies a certificate thumbprint and
 * a timestamp; the thumbprint selects a certificate from the certificate manager and its trust
 * entry, and the injected verifier checks freshness and signature. Any failure on that path is
 * logged and rethrown wrapped in PnaResourcesException.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Web.Helpers;
using Obrotro.DeliveryServices.WING.Exceptions;
using com.obrotro.wing.core;
using com.obrotro.wing.types;
using PublicAPI.coreapi;
using System.Collections.Specialized;
using Obrotro.DeliveryServices.Web;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
   /// <summary>
   /// <para>
   /// Processes HTTP Headers to decide whether it contains AccessConditions to be populated into the
   /// Wing context.
   /// </para>
   /// <para>Component: PnaResources - Core</para>
   /// </summary>
   public class HttpHeaderAccessConditionProvider : IAccessConditionParsing
   {
      private static readonly Tracer tracer = TraceHelper.Tracer;
      /// <summary>
      /// Separator for the data header, which carries thumbprint|timestamp.
      /// </summary>
      private static readonly string[] structureSeparator = new string[] { "|" };

      /// <summary>
      /// Header names read from the request; the log summaries reuse them as labels.
      /// </summary>
      public const string XObrotroSmartAccessTagKey = "X-Obrotro-SmartAccess-Tag";
      public const string XObrotroSmartAccessDataKey = "X-Obrotro-SmartAccess-Data";
      public const string XObrotroSmartAccessFarmKey = "X-Obrotro-SmartAccess-Farm";
      public const string XObrotroSmartAccessSignatureKey = "X-Obrotro-SmartAccess-Signature";

      private readonly ICertificateManager certificateManager;
      /// <summary>
      /// Trust entries link certificate ids to server names and hold the header validity period
      /// used for the freshness check.
      /// </summary>
      private readonly AccessConditionsTrustElementCollection trustSettings;
      private readonly IAccessConditionsSigningVerifier signingVerifier;

      /// <summary>
      /// <para>
      /// Initializes a new instance of the <see cref="HttpHeaderAccessConditionProvider"/> class.
      /// </para>
      /// <para>Component: PnaResources - Core</para>
      /// </summary>
      /// <param name="configuration">Configuration containing SmartAccess accepted certificates</param>
      /// <param name="manager">Certificate manager to verify HttpHeader PKI signature</param>
      public HttpHeaderAccessConditionProvider(PnaResourcesSection configuration, ICertificateManager manager, IAccessConditionsSigningVerifier accessConditionsSigningVerifier)
      {
         // All three dependencies are required, and the trust settings are read from the section
         // once, here.
         if (configuration == null)
         {
            throw new ArgumentNullException("configuration");
         }

         if (manager == null)
         {
            throw new ArgumentNullException("manager");
         }

         if (accessConditionsSigningVerifier == null)
         {
            throw new ArgumentNullException("accessConditionsSigningVerifier");
         }

         this.certificateManager = manager;
         this.trustSettings = configuration.AccessConditionsTrusts;
         this.signingVerifier = accessConditionsSigningVerifier;

         tracer.WriteInformation("HttpAccessConditionProvider: Initialized HttpAccessConditionProvider");
         // The validity period and each configured server/certificate pair are written only when
         // informational tracing is on.
         if (tracer.TraceInfo)
         {
            tracer.WriteInformation("HttpAccessConditionProvider: Header validity period configured to {0} seconds.", trustSettings.HeaderValiditySeconds);
            foreach (AccessConditionsTrustElement trustElem in trustSettings.Entries())
            {
               tracer.WriteInformation("HttpAccessConditionProvider: Server '{0}' configured with certificate '{1}'.", trustElem.ServerName, trustElem.CertificateId);
            }
         }
      }

      /// <summary>
      /// <para>
      /// Process the HTTP headers for AccessConditions in a request.
      /// </para>
      /// <para>Component: PnaResources - Core</para>
      /// </summary>
      /// <param name="wingContext">Wing context for a request, containing Http headers</param>
      public void ProcessAccessConditions(Context wingContext)
      {
         // A null context is rejected before any header work, outside the wrapping try block, so
         // it surfaces as ArgumentNullException.
         if (wingContext == null)
         {
            throw new ArgumentNullException("wingContext");
         }

         tracer.WriteInformation("HttpAccessConditionProvider: Parsing AccessConditions.");

         // With no trust entry no header can be verified, so the headers are ignored rather than
         // rejected.
         if (!trustSettings.Entries().Any())
         {
            // No certificates for unsigning header configured
            tracer.WriteVerbose("HttpAccessConditionProvider: No AccessCondition trust configured.");
            return;
         }

         // Headers come from the current HTTP context, not from wingContext.
         var httpContextBase = HttpContextBaseUtilities.Current;
         // Any one of the four headers is enough to start verification; a partial set then fails
         // on the first missing required header.
         if (!SmartAccessHeadersExist(httpContextBase.Request.Headers))
         {
            tracer.WriteVerbose("HttpAccessConditionProvider: No AccessCondition headers provided.");
            return;
         }

         // Everything inside this block, including the verifier's exceptions, ends in the catch,
         // so callers see only PnaResourcesException.
         try
         {
            var headerCollection = httpContextBase.Request.Headers;

            // Get the headers
            string headerFarmName = GetSingleHeaderValue(XObrotroSmartAccessFarmKey, headerCollection, false);
            // The farm header is optional. A missing farm is null, which Base64Decode turns into
            // an empty string and the signing string formats as an empty field.
            if (string.IsNullOrEmpty(headerFarmName) && tracer.TraceVerbose)
            {
               tracer.WriteInformation("HttpAccessConditionProvider: {0} header not supplied in request.", XObrotroSmartAccessFarmKey);
            }

            // Each element is Base64-decoded separately later, and the raw elements are joined
            // with commas for the signing string.
            string[] headerConditions = httpContextBase.Request.Headers.GetMultiValues(XObrotroSmartAccessTagKey);
            if(headerConditions == null || !headerConditions.Any())
            {
               if (tracer.TraceVerbose)
               {
                  tracer.WriteInformation("HttpAccessConditionProvider: {0} header not supplied in request.", XObrotroSmartAccessTagKey);
               }
               // An empty array keeps the decode step and the signing-string join free of nulls.
               headerConditions = new string[0];
            }

            // Required: a missing data or signature header throws
            // InvalidCredentialsFormatException, which the catch below wraps.
            string headerSignedData = GetSingleHeaderValue(XObrotroSmartAccessDataKey, headerCollection);
            // RemoveEmptyEntries means "abc||t" still yields two parts, while "abc|t|x" yields
            // three and is rejected.
            var signedDataContents = headerSignedData.Split(structureSeparator, StringSplitOptions.RemoveEmptyEntries);

            if (signedDataContents.Length != 2)
            {
               // Data should be composed of a certificate thumprint and a timestamp
               tracer.WriteError("HttpAccessConditionProvider: {0} invalid data '{1}'.", XObrotroSmartAccessDataKey, headerSignedData.ToArrayString(","));
               throw new AccessConditionsHeaderException(string.Format(Properties.Resources.InvalidSmartAccessConditionsHeader, XObrotroSmartAccessDataKey,
                                                                        headerSignedData.ToArrayString(",")));
            }

            // Extract the certificate from data
            string certificateThumbprint = signedDataContents[0];
            // The thumbprint comparison ignores case. When nothing matches, the returned pair has
            // a null Value, which the next check detects.
            var certificate = certificateManager.FirstOrDefault(key => key.Value.Thumbprint != null &&
                                key.Value.Thumbprint.Equals(certificateThumbprint, StringComparison.OrdinalIgnoreCase));

            if (certificate.Value == null)
            {
               tracer.WriteError("HttpAccessConditionProvider: Signing certificate not found. '{0}'.", certificateThumbprint);
               throw new AccessConditionsHeaderException(string.Format(Properties.Resources.MissingCertificateSmartAccessConditionsHeader, certificateThumbprint));
            }

            // Get the certificate trust settings
            var certificateTrustSetting = trustSettings.Entries().FirstOrDefault(ent => ent.CertificateId.Equals(certificate.Key));
            // The trust entry is looked up by the certificate manager's key, not the thumbprint. A
            // certificate held by the manager but absent from the trust settings gets the same
            // missing-certificate error.
            if (certificateTrustSetting == null)
            {
               tracer.WriteError("HttpAccessConditionProvider: Signing certificate trust configuration not found for certificate. '{0}'.",
                                                                                                     certificateThumbprint);
               throw new AccessConditionsHeaderException(string.Format(Properties.Resources.MissingCertificateSmartAccessConditionsHeader, certificateThumbprint));
            }

            // Parse the timestamp from data
            string timestampString = signedDataContents[1];
            DateTimeOffset timestamp;
            // TryParse follows the current culture's formats. The original string, not the parsed
            // value, is what goes into the signing string.
            if (!DateTimeOffset.TryParse(timestampString, out timestamp))
            {
               tracer.WriteError("HttpAccessConditionProvider: {0} invalid timestamp format in data '{1}'.", XObrotroSmartAccessDataKey, timestampString);
               throw new AccessConditionsHeaderException(string.Format(Properties.Resources.InvalidSmartAccessConditionsHeaderTimestamp, XObrotroSmartAccessDataKey,
                                                                         timestampString));
            }

            // Get the smart access signature
            string headerSignature = GetSingleHeaderValue(XObrotroSmartAccessSignatureKey, headerCollection);

            // Decoding happens before verification, so a farm or condition that is not Base64
            // throws FormatException here, before the signature is checked.
            var decodedFarm = Base64Decode(headerFarmName);
            var decodedConditions = headerConditions.Select(Base64Decode).ToArray();

            // Logs two summaries, the raw header values and then the decoded ones, so the signed
            // form and the readable form can be compared.
            if (tracer.TraceInfo)
            {
               string conditionsSummary = GenerateHeaderSummary(headerFarmName, headerConditions, headerSignedData, headerSignature);
               tracer.WriteInformation("HttpAccessConditionProvider: Raw SmartAccess Header Values:\r\n{0}", conditionsSummary);

               //Write the decoded signing block
               string decodedCondtionsSummary = GenerateHeaderSummary(decodedFarm, decodedConditions, headerSignedData, headerSignature);
               tracer.WriteInformation("HttpAccessConditionProvider: Decoded SmartAccess Header Values:\r\n{0}", decodedCondtionsSummary);
            }

            // Passes the undecoded farm, conditions and timestamp string so they match what was
            // signed. Expiry or a signature mismatch throws InvalidSignatureException.
            signingVerifier.VerifyData(headerFarmName, headerConditions, timestampString, headerSignature, certificate.Value, trustSettings.HeaderValiditySeconds, timestamp);

            // Signing successful, create smart access conditions
            string accessConditionsId = string.Format("PNA_{0}_{1}", certificateTrustSetting.ServerName, wingContext.ClientDeviceInfo.ClientName);
            // The id built above has the form PNA_<server>_<client>, for example
            // PNA_srv1_laptop01; the conditions and farm stored are the decoded values.
            var accessConditions = new AccessConditions(accessConditionsId, decodedConditions.ToList(), decodedFarm, null);
            wingContext.AccessConditions = accessConditions;
         }
         catch (Exception exc)
         {
            // Header, certificate, timestamp and signature errors alike are logged and wrapped
            // with the generic CharlotteError id.
            PnaResourcesLogger.SmartAccessHttpHeaderError(exc); 
            throw new PnaResourcesException(PnaErrorIds.CharlotteError, exc);
         }
      }

      /// <summary>
      /// Null or empty input returns an empty string; other input is decoded from Base64 and read
      /// as UTF-8.
      /// </summary>
      private static string Base64Decode(string toDecode)
      {
         if (string.IsNullOrEmpty(toDecode))
         {
           return string.Empty;
         }
         try
         {
            var decodedBytes = Convert.FromBase64String(toDecode);
            return System.Text.Encoding.UTF8.GetString(decodedBytes);
         }
         catch (Exception)
         {
            // Invalid Base64 is logged with the offending value, and the original FormatException
            // is rethrown unchanged.
            tracer.WriteError("Base64Decode: Value {0} not Base64 encoded", toDecode);
            throw;
         }
      }

      /// <summary>
      /// Conditions are joined with commas. The signature is shortened to its first 20 characters
      /// plus four dots, or left empty when absent, so the summary carries only a prefix of it.
      /// </summary>
      private static string GenerateHeaderSummary(string farm, string[] conditions, string data, string signature)
      {
         return
            $"{XObrotroSmartAccessFarmKey}: {farm}\r\n{XObrotroSmartAccessTagKey}: {conditions?.ToArrayString(",")}\r\n{XObrotroSmartAccessDataKey}: {data}\r\n{XObrotroSmartAccessSignatureKey}: {(!string.IsNullOrEmpty(signature)?$"{string.Join(string.Empty, signature.Take(20))}....": string.Empty)}";
      }

      /// <summary>
      /// When a header repeats, the first value is returned. When it is absent the error is logged
      /// even for optional headers, then the method throws if required (the default) or returns
      /// null.
      /// </summary>
      private static string GetSingleHeaderValue(string headerKey, NameValueCollection headerCollection, bool required = true)
      {
         var headerValues = headerCollection.GetValues(headerKey);

         if (headerValues == null || headerValues.Length == 0)
         {
            tracer.WriteError("HttpAccessConditionProvider: {0} header not supplied in request.", headerKey);
            if (required)
            {
               throw new InvalidCredentialsFormatException(string.Format(Properties.Resources.IncompleteSmartAccessConditionsHeader, headerKey));
            }

            return null;
         }

         return headerValues[0];
      }

      /// <summary>
      /// True if any of the four header names is in AllKeys, matched with LINQ Contains and its
      /// default ordinal, case-sensitive string comparison.
      /// </summary>
      private static bool SmartAccessHeadersExist(NameValueCollection headerCollection)
      {
         return headerCollection.AllKeys.Contains(XObrotroSmartAccessTagKey) ||
                headerCollection.AllKeys.Contains(XObrotroSmartAccessDataKey) ||
                headerCollection.AllKeys.Contains(XObrotroSmartAccessFarmKey) ||
                headerCollection.AllKeys.Contains(XObrotroSmartAccessSignatureKey);
      }
   }
}
