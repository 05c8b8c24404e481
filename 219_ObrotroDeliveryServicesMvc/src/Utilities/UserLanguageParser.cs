/*
 * Turns the values of an Accept-Language header into cultures ordered by preference. Each entry is
 * split on ';' into a language tag and an optional weight. The tag is resolved through
 * LocaleUtilities.GetCulture, and entries whose tag does not resolve are dropped. The remaining
 * cultures are sorted by weight, highest first, and repeats are reduced to their first occurrence.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.Localisation;

namespace Obrotro.DeliveryServices.Mvc.Utilities
{
    public static class UserLanguageParser
    {
        /// <summary>
        /// Parse UserLanguages
        /// </summary>
        /// <param name="userLanguages"></param>
        /// <returns>string</returns>
        /// <remarks>
        /// Examples of request header 'accept-language' format
        /// Accept-Language: <language>
        /// Accept-Language: <language>;q=0.8, <language/>;q=1.0
        /// Accept-Language: <language>, <language/>;q=0.5, <language/>;q=0.5
        /// Accept-Language: <language>, <language/>;q=0.5, <language/>;q=0.0
        ///
        /// HTML 4.0 fmt of request header 'accept-language' (as implemented by Microsoft Internet Explorer)
        /// <language>;;<language/>;q=0.5;<language/>;q=0.5
        ///
        /// Sample accept-language:de;es;pt-BR;pt
        /// </remarks>
        public static CultureInfo[] ParseUserLanguages(string[] userLanguages)
        {
            // Null or empty input returns an empty array, never null.
            if (userLanguages == null || userLanguages.Length == 0)
            {
                return new CultureInfo[0];
            }

            var qCultures = new List<QCulture>();
            foreach (string[] cultureField in userLanguages
                .Where(cultureString => !string.IsNullOrEmpty(cultureString))
                .Select(cultureString => cultureString.Split(';')))
            {
                // Entries that split into more than two fields, such as de;es;pt-BR;pt, match no
                // case and are skipped entirely.
                switch (cultureField.Length)
                {
                    case 1:
                        //MS IE Format, qValue = 1
                        CultureInfo msCulture = LocaleUtilities.GetCulture(cultureField[0]);
                        if (msCulture != null)
                        {
                            qCultures.Add(new QCulture(msCulture, 1));
                        }
                        break;
                    case 2:
                        //Regular Form with qValue differentiation
                        CultureInfo culture = LocaleUtilities.GetCulture(cultureField[0]);
                        if (culture != null)
                        {
                            qCultures.Add(new QCulture(culture, GetQValue(cultureField[1])));
                        }
                        break;
                }
            }

            // OrderByDescending keeps input order for equal weights, and Distinct keeps the first
            // copy, so each culture appears at its highest weight. Example: fr;q=0.5, en, fr gives
            // en, fr.
            return qCultures.OrderByDescending(qCulture => qCulture.Q).Select(qCulture => qCulture.Culture).Distinct().ToArray();
        }

        /// <summary>
        /// Reads the number after q= at the end of the field, ignoring case. A missing or
        /// unparseable weight, or one outside 0 to 1, becomes 0. Example: q=0.8 gives 0.8 and q=1.5
        /// gives 0, so en;level=1 is still kept but weighs 0.
        /// </summary>
        private static double GetQValue(string qValue)
        {
            Match match = Regex.Match(qValue, @"q=(([-+]?[0-9]*\.?[0-9]+){1})$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            double qValParsed;
            if (match.Success && match.Groups.Count > 1 && double.TryParse(match.Groups[1].Value, out qValParsed))
            {
                return qValParsed >= 0 && qValParsed <= 1 ? qValParsed : 0;
            }
            return 0;
        }

        private class QCulture
        {
            public QCulture(CultureInfo culture, double qValue)
            {
                Culture = culture;
                Q = qValue;
            }

            public CultureInfo Culture { get; private set; }

            public double Q { get; private set; }
        }
    }
}
