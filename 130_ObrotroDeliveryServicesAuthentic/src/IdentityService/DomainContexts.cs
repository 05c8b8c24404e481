/*
 * Caches the domains of the forests known to the identity service and looks them up by security
 * identifier, domain name or UPN suffix. The constructor builds the cache once without throttling.
 * Each lookup first searches the cache; on a miss it rebuilds the cache, subject to the throttle,
 * and searches once more. A rebuild gets the forest list from IdentityClient, fetches each
 * forest's domains over HTTP from a URL made with the forest domain template, and swaps the whole
 * list in at the end. Dispose releases the HTTP client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Obrotro.CloudServices.Identity.Api;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class DomainContexts : List<DomainContext>, IDisposable
    {
        private readonly IdentityClient _identityClient;
        private readonly ServiceKeyParameters _serviceKeyParameters;
        private readonly string _forestDomainTemplate;

        /// <summary>
        /// Created only by the full constructor; the parameterless constructor leaves it null,
        /// which the null check in Dispose allows for.
        /// </summary>
        private readonly CwsJsonHttpClient _httpClient;

        /// <summary>
        /// Time of the last finished rebuild; together with the throttle it sets the earliest
        /// moment a lookup miss may rebuild again.
        /// </summary>
        private DateTime _lastContextBuild;
        private readonly TimeSpan _buildThrottle;

        public DomainContexts()
        {
        }

        public DomainContexts(IdentityClient identityClient, ServiceKeyParameters serviceKeyParameters, string forestDomainTemplate, TimeSpan buildThrottle)
        {
            if (identityClient == null) throw new ArgumentNullException(nameof(identityClient));
            // The template must be non-blank because each forest's domain URL is made by
            // formatting the forest name into it.
            if (string.IsNullOrWhiteSpace(forestDomainTemplate)) throw new ArgumentNullException(nameof(forestDomainTemplate));

            _httpClient = new CwsJsonHttpClient();
            _identityClient = identityClient;
            _serviceKeyParameters = serviceKeyParameters;
            _forestDomainTemplate = forestDomainTemplate;
            _buildThrottle = buildThrottle;

            // Builds the cache up front and bypasses the throttle, so the first lookups need no
            // fetch. An exception from fetching the forest list propagates out of the constructor.
            AsyncHelper.RunSync(() => Rebuild(false));
        }

        public DomainContext FindBySecurityId(string userId)
        {
            if (string.IsNullOrWhiteSpace(userId)) return null;

            var domain = InternalFindBySecurityId(userId);

            if (domain != null) return domain;

            // A miss triggers one throttled rebuild and a second search. If the throttle skips the
            // rebuild, the second search also returns null.
            AsyncHelper.RunSync(() => Rebuild());

            return InternalFindBySecurityId(userId);
        }

        public DomainContext FindByDomainName(string domainName)
        {
            if (string.IsNullOrWhiteSpace(domainName)) return null;

            var domain = InternalFindByDomainName(domainName);

            if (domain != null) return domain;

            AsyncHelper.RunSync(() => Rebuild());

            return InternalFindByDomainName(domainName);
        }

        public DomainContext FindByUpnSuffix(string upnSuffix)
        {
            if (string.IsNullOrWhiteSpace(upnSuffix)) return null;

            var domain = InternalFindByUpnSuffix(upnSuffix);

            if (domain != null) return domain;

            AsyncHelper.RunSync(() => Rebuild());

            return InternalFindByUpnSuffix(upnSuffix);
        }

        private DomainContext InternalFindByDomainName(string domainName)
        {
            if (Count <= 0) return null;

            // Matches the DNS name or the NetBIOS name, ignoring case; the first match in list
            // order wins.
            return this.FirstOrDefault(d => d.DomainName.Equals(domainName, StringComparison.OrdinalIgnoreCase) || d.DownLevelDomainName.Equals(domainName, StringComparison.OrdinalIgnoreCase));
        }

        private DomainContext InternalFindBySecurityId(string userId)
        {
            if (Count <= 0) return null;

            // Prefix match: a domain with security id S-1-5-21-1-2-3 matches the user id
            // S-1-5-21-1-2-3-1105, so a user resolves to the first domain whose id begins the
            // user's.
            return this.FirstOrDefault(d => userId.StartsWith(d.SecurityId));
        }

        private DomainContext InternalFindByUpnSuffix(string upnSuffix)
        {
            if (Count <= 0) return null;

            // The suffix list also holds the NetBIOS and DNS names, and comparison ignores case.
            return this.FirstOrDefault(d => d.UpnSuffixes.Contains(upnSuffix, StringComparer.InvariantCultureIgnoreCase));
        }

        private async Task Rebuild(bool useThrottle = true)
        {
            // Example: with a five-minute throttle and a last build at 10:00, a miss at 10:03 is
            // ignored and a miss at 10:06 rebuilds.
            if (useThrottle && SystemTime.Now < (_lastContextBuild + _buildThrottle))
            {
                CloudFormsTracer.Tracer.WriteVerbose("[DomainContexts] Ignoring building Domain Contexts until: {0}", _lastContextBuild + _buildThrottle);
                return;
            }

            // Results are gathered into a separate list, so the cache keeps its old contents until
            // the new set is complete.
            var newContexts = new List<DomainContext>();

            CloudFormsTracer.Tracer.WriteVerbose("[DomainContexts] Build Domain Contexts");

            var forests = await _identityClient.GetForests().ConfigureAwait(false);

            // A null forest list leaves newContexts empty, so the cache ends up cleared.
            if (forests != null)
            {
                foreach (var forest in forests.Items)
                {
                    CloudFormsTracer.Tracer.WriteVerbose("Forest: {0}", forest.Name);
                    var forestItem = forest;

                    try
                    {
                        var forestDomains = await _httpClient.GetAsync<ForestDomainsResult>(string.Format(_forestDomainTemplate, forestItem.Name), _serviceKeyParameters).ConfigureAwait(false);

                        // A missing response skips only this forest; the other forests still
                        // contribute their domains.
                        if (forestDomains == null)
                        {
                            CloudFormsTracer.Tracer.WriteError("[DomainContexts] Failed to obtain domains for forest: {0}. User logons to this forest will fail.", forestItem.Name);
                            continue;
                        }

                        foreach (var domain in forestDomains)
                        {
                            // The NetBIOS and DNS names are counted as suffixes too, so
                            // FindByUpnSuffix also matches on either name.
                            var upnSuffixes = new List<string> { domain.NetBiosName, domain.Name };

                            if (domain.UpnSuffixes != null && domain.UpnSuffixes.Count > 0)
                            {
                                upnSuffixes.AddRange(domain.UpnSuffixes);
                            }

                            if (CloudFormsTracer.Tracer.TraceVerbose)
                            {
                                CloudFormsTracer.Tracer.WriteVerbose("\tDomain: {0} [{1}]: {2}. Alternate UPN Suffixes: {3}", domain.Name, domain.NetBiosName, domain.SecurityId, string.Join(", ", upnSuffixes));
                            }

                            newContexts.Add(new DomainContext
                                                {
                                                    DomainName = domain.Name,
                                                    DownLevelDomainName = domain.NetBiosName,
                                                    ForestName = forest.Name,
                                                    SecurityId = domain.SecurityId,
                                                    UpnSuffixes = upnSuffixes
                                                });
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure for one forest is logged, and that forest is left out of the
                        // new set.
                        CloudFormsTracer.Tracer.WriteError("[DomainContexts] Failed to build domain context for forest: {0}. The error was: {1}", forestItem.Name, ex);
                    }
                }
            }

            // The clear and add run under a lock on the list itself, so two rebuilds cannot
            // interleave their swaps.
            lock (this)
            {
                Clear();
                AddRange(newContexts);
            }

            // Stamped after the swap, so the throttle counts from the end of a rebuild; a rebuild
            // that throws leaves the stamp unchanged.
            _lastContextBuild = SystemTime.Now;
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
