/*
 * Pairs a pattern string with a redirect URL. Clone copies both references, so the copy shares the
 * same Uri object.
 */
using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class FtuRedirect : IConfigObject
    {
        public string Pattern { get; set; }

        public Uri RedirectUrl { get; set; }

        public FtuRedirect Clone()
        {
            return new FtuRedirect
            {
                Pattern = Pattern,
                RedirectUrl = RedirectUrl
            };
        }
    }
}
