/*
 * Picks the redirect URL for an incoming HTTP request, using a configuration section that is read
 * once, when the object is built. The constructor loads the roaming records section and wraps its
 * account redirection element in a DTO. GetRedirectionUrl tries the "ftu" query string value
 * against the FTU patterns first, then the User-Agent header against the user-agent patterns, and
 * otherwise returns the section's default URL. If the section is missing, the DTO stays null and
 * every request gets an empty string.
 */
using System;
using System.Linq;
using System.Web;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.RoamingRecords.Configuration;

namespace Obrotro.DeliveryServices.AccountRedirection
{
public class AccountRedirectionBL
{
    const string FTUKey = "ftu";
    static readonly Tracer Tracer = TraceHelper.Tracer;

    public static readonly string DefaultSectionPath = "obrotro.deliveryservices/roamingRecords";

    public AccountRedirectionBL()
    {
        // SectionPath has no value yet while the constructor runs, so the default path is the one
        // read here.
        var roamingRecordsSection = GetSection<RoamingRecordsSection>(SectionPath ?? DefaultSectionPath);
        Tracer.WriteVerbose("roamingrecords section: {0}", roamingRecordsSection);
        
        try
        {
            if (roamingRecordsSection == null)
            {
                Tracer.WriteError("Failed to find roaming configuration");
            }

            if (roamingRecordsSection != null)
            {
                // Building the DTO compiles every configured pattern, so a bad pattern throws
                // here; the catch below logs the error and rethrows it.
                AccountRedirectionDTO = new AccountRedirectionDTO(roamingRecordsSection.AccountRedirection);
            }
        }
        catch (Exception ex)
        {
            Tracer.WriteError("Failed to parse roaming section: {0}", ex);
            throw;
        }
        
    }

    /// <summary>
    /// This stays null when the section could not be found, and GetRedirectionUrl then returns an
    /// empty string.
    /// </summary>
    AccountRedirectionDTO AccountRedirectionDTO { get; set; }
    
    /// <summary>
    /// Setting this after construction does not reload the section that was already read.
    /// </summary>
    public string SectionPath { get; set; }

    public string GetRedirectionUrl(HttpContextBase httpContext)
    {
        if (AccountRedirectionDTO == null)
        {
            return string.Empty;
        }

        var ftuQueryStringValue = string.Empty;
        // If reading the query string throws, the value is treated as absent, so matching moves on
        // to the user agent.
        try
        {
            if (httpContext.Request.QueryString != null)
            {
                ftuQueryStringValue = httpContext.Request.QueryString[FTUKey];
            }
        }
        catch (Exception exception)
        {
            Tracer.WriteVerbose("Exception while retieving FTU QueryString {0}", exception.Message);
            ftuQueryStringValue = string.Empty;
        }

        // An FTU match wins over a user-agent match: with ?ftu=abc matching a pattern, that
        // pattern's URL is returned and the user agent is never checked.
        var url = GetRedirectionUrlForFTUMatch(ftuQueryStringValue);
        if (!string.IsNullOrEmpty(url))
        {
            return url;
        }

        url = GetRedirectionUrlForUserAgentMatch(httpContext.Request.UserAgent);
        if (string.IsNullOrEmpty(url))
        {
            // The default URL may itself be null or empty, in which case the handler produces no
            // redirect.
            return AccountRedirectionDTO.RedirectUrl;
        }

        return url;
    }

    string GetRedirectionUrlForFTUMatch(string ftuString)
    {
        if (string.IsNullOrEmpty(ftuString) 
            || AccountRedirectionDTO.FTURedirects == null 
            || AccountRedirectionDTO.FTURedirects.Count <= 0)
        {
            return string.Empty;
        }
        
        // The loop returns on its first pass, so the first pattern that matches, in configuration
        // order, decides the URL.
        foreach (var ftuRedirect in AccountRedirectionDTO.FTURedirects.Where(ftuRedirect => ftuRedirect.IsMatch(ftuString)))
        {
            return ftuRedirect.RedirectUrl;
        }

        return string.Empty;
    }

    string GetRedirectionUrlForUserAgentMatch(string userAgent)
    {
        if (string.IsNullOrEmpty(userAgent) 
            || AccountRedirectionDTO.UserAgentsRedirects == null 
            || AccountRedirectionDTO.UserAgentsRedirects.UserAgents == null
            || AccountRedirectionDTO.UserAgentsRedirects.UserAgents.Count <= 0)
        {
            return string.Empty;
        }

        // Only the first matching entry counts. For example, with entries ["iPad", IsValidMatch
        // false] and ["Mobile", true], an agent containing both words returns empty here, so the
        // request falls back to the default URL.
        var userAgentMatch = AccountRedirectionDTO.UserAgentsRedirects.UserAgents.FirstOrDefault(ua => ua.IsMatch(userAgent));
        if (userAgentMatch == null || !userAgentMatch.IsValidMatch)
        {
            return string.Empty;
        }

        // Every valid user-agent match shares this one URL.
        return AccountRedirectionDTO.UserAgentsRedirects.RedirectUrl;
    }

    static T GetSection<T>(string sectionName)
        where T : class
    {
        var section = ConfigurationUtil.GetSection(sectionName);
        Tracer.WriteVerbose("Section at path '{0}' : {1}", sectionName, section);
        // A missing section, or one of another type, gives null.
        var result = section as T;
        Tracer.WriteVerbose("Cast to desired type({1}): {0}", result, typeof(T).Name);
        return result;
    }
}
}
