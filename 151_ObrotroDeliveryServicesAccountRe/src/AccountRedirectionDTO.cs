/*
 * Turns the account redirection configuration element into in-memory objects that hold compiled,
 * case-insensitive regexes. The DTO constructor starts with empty collections and, when the
 * element exists, copies the default URL and fills the FTU list and the user-agent group,
 * HTML-decoding each pattern first. FTURedirectDTO pairs a pattern with its own URL. UserAgentDTO
 * holds only a pattern and an IsValidMatch flag, because one URL for the whole group is kept in
 * UserAgentsRedirectsDTO. An invalid pattern makes the Regex constructor throw during this
 * conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.RoamingRecords.Configuration;

namespace Obrotro.DeliveryServices.AccountRedirection
{
public class AccountRedirectionDTO
{
    
    public AccountRedirectionDTO(AccountRedirectionElement accountRedirectionElement)
    {
        // The collections are created before the null check, so callers find empty lists rather
        // than null; RedirectUrl stays null in that case.
        FTURedirects = new List<FTURedirectDTO>();
        UserAgentsRedirects = new UserAgentsRedirectsDTO();
        if (accountRedirectionElement == null)
        {
            return;
        }

        RedirectUrl = accountRedirectionElement.RedirectUrl;

        ParseFTURedirectsElement(accountRedirectionElement.FTURedirects);
        ParseUserAgentsRedirectElement(accountRedirectionElement.UserAgentsRedirect);
    }

    public string RedirectUrl { get; set; }
    public List<FTURedirectDTO> FTURedirects { get; set; }
    public UserAgentsRedirectsDTO UserAgentsRedirects { get; set; }

    void ParseFTURedirectsElement(FTURedirectElementCollection ftuRedirectElements)
    {
        if (ftuRedirectElements == null)
        {
            return;
        }

        // OfType skips any item that is not an FTURedirectElement.
        foreach (var ftuRedirectElement in ftuRedirectElements.OfType<FTURedirectElement>())
        {
            // Patterns are HTML-decoded first, so entities written into the configuration, such as
            // "&amp;", reach the regex as plain characters.
            var pattern = HttpUtility.HtmlDecode(ftuRedirectElement.Pattern);
            // Entries keep configuration order, and that order decides which match wins.
            FTURedirects.Add(new FTURedirectDTO(pattern) { RedirectUrl = ftuRedirectElement.RedirectUrl});
        }
    }

    void ParseUserAgentsRedirectElement(UserAgentsRedirectElement userAgentsRedirect)
    {
        // This replaces the empty group set in the constructor, and UserAgents starts as an empty
        // list, so lookups find no entries rather than null.
        UserAgentsRedirects = new UserAgentsRedirectsDTO
        {
            RedirectUrl = userAgentsRedirect.RedirectUrl,
            UserAgents = new List<UserAgentDTO>()
        };

        if (userAgentsRedirect.UserAgents == null)
        {
            return;
        }

        foreach (var userAgentElements in userAgentsRedirect.UserAgents.OfType<UserAgentElement>())
        {
            var pattern = HttpUtility.HtmlDecode(userAgentElements.Pattern);

            // The element's IsMatch setting becomes IsValidMatch: true redirects, while false
            // makes a first match produce no user-agent redirect.
            UserAgentsRedirects.UserAgents.Add(new UserAgentDTO(pattern){IsValidMatch = userAgentElements.IsMatch});
        }
    }
}


public class FTURedirectDTO
{
    public FTURedirectDTO(string regexPattern)
    {
        // IgnoreCase lets the pattern "abc" match "ABC".
        this.Pattern = new System.Text.RegularExpressions.Regex(regexPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    }
    System.Text.RegularExpressions.Regex Pattern { get; set; }
    public string RedirectUrl { get; set; }

    public override string ToString()
    {
        return String.Format("[Pattern: {0}] [RedirectUrl: {1}]", Pattern, RedirectUrl);
    }

    public bool IsMatch(String ftustring)
    {
        TraceHelper.Tracer.WriteVerbose("FTURedirectDTO:IsMatch [Pattern: {0}] [String: {1}]", Pattern, ftustring);
        // The regex is not anchored, so the pattern "12" also matches "a123" unless it uses ^ and
        // $.
        return Pattern.IsMatch(ftustring);
    }
}

public class UserAgentsRedirectsDTO
{
    public String RedirectUrl { get; set; }

    public List<UserAgentDTO> UserAgents { get; set; }
}

public class UserAgentDTO
{
    public UserAgentDTO(string userAgentPattern)
    {
        this.Pattern = new System.Text.RegularExpressions.Regex(userAgentPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    }

    System.Text.RegularExpressions.Regex Pattern {get; set;}

    public bool IsValidMatch { get; set; }

    public override string ToString()
    {
        return String.Format("[Pattern: {0}] [IsValidMatch: {1}]", Pattern, IsValidMatch);
    }

    public bool IsMatch(String userAgentString)
    {
        TraceHelper.Tracer.WriteVerbose("UserAgentDTO:IsMatch [Pattern: {0}] [String: {1}]", Pattern, userAgentString);
        return Pattern.IsMatch(userAgentString);
    }
   
}
}
