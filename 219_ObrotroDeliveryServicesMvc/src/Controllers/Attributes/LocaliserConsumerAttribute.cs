/*
 * Before each action, gives controllers that implement ILocaliserConsumer a localiser built for
 * the browser's preferred languages. The ILocaliserFactory is fetched from ServiceLocation. It
 * receives the cultures from ParseUserLanguages, which turns the raw Accept-Language entries into
 * CultureInfo objects sorted by quality.
 */
using Obrotro.DeliveryServices.Localisation;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  /// <summary>
  /// Tells the framework localisation works for this controller
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
  public class LocaliserConsumerAttribute : ActionFilterAttribute {
    public override void OnActionExecuting(ActionExecutingContext filterContext) {
      ILocaliserFactory factory = ServiceLocation.GetInstance<ILocaliserFactory>();

      ILocaliserConsumer controller = filterContext.Controller as ILocaliserConsumer;
      if (controller != null) {
        controller.Localiser = factory.Create(ParseUserLanguages(filterContext.RequestContext.HttpContext.Request.UserLanguages));
      }
      base.OnActionExecuting(filterContext);
    }

    // This function returns a list of cultures ordered, by their quality factor
    // In case two items have the same q-factor the order in the original list is retained
    // Accept-Language: fr; q=1.0, en; q=0.5

    public static CultureInfo[] ParseUserLanguages(string[] userLanguages) {
      if (userLanguages == null || userLanguages.Length == 0) {
        return new CultureInfo[0];
      }

      List<QCulture> qCultures = new List<QCulture>();

      // Empty entries are skipped; each remaining entry is split on ';', and entries with more
      // than two parts fall through the switch and are dropped.
      foreach (string[] resultantStringArray in userLanguages
          .Where(cultureString => !string.IsNullOrEmpty(cultureString))
          .Select(cultureString => cultureString.Split(';'))) {
        switch (resultantStringArray.Length) {
          case 1:
          // An entry without a q part counts as q=1.0; names for which GetCulture returns null are
          // left out.
          CultureInfo cultureWithQ1 = LocaleUtilities.GetCulture(resultantStringArray[0]);
          if (cultureWithQ1 != null) {
            qCultures.Add(new QCulture(cultureWithQ1, 1.0));
          }
          break;

          case 2:
          CultureInfo cultureWitoutQ1 = LocaleUtilities.GetCulture(resultantStringArray[0]);
          if (cultureWitoutQ1 != null) {
            double qValue = GetQValue(resultantStringArray[1]);
            // A parsed q outside 0..1, or the -1 that GetQValue returns on a failed parse, drops
            // the entry.
            if (qValue >= 0 && qValue <= 1) {
              qCultures.Add(new QCulture(cultureWitoutQ1, qValue));
            }
          }
          break;
        }
      }

      // Distinct runs after sorting, so a culture listed twice keeps its highest-q place. Example:
      // ["fr;q=0.5", "en", "de;q=0.8"] gives en, de, fr.
      return qCultures.OrderByDescending(qCulture => qCulture.Q).Select(qCulture => qCulture.Culture).Distinct().ToArray();
    }

    private class QCulture {
      public QCulture(CultureInfo culture, double qValue) {
        Culture = culture;
        Q = qValue;
      }

      public CultureInfo Culture {
        get;
        private set;
      }

      public double Q {
        get;
        private set;
      }
    }

    static private double GetQValue(string qValue) {
      // The pattern is not anchored at the start, so " q=0.5" left after the split still matches;
      // "q=" followed by nothing, or by text the pattern cannot match through to the end, yields
      // -1.
      Match m = Regex.Match(qValue, @"q=((\d*\.?\d?){1})$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
      double qValueResult;
      if (m.Success && m.Groups.Count > 1 && double.TryParse(m.Groups[1].Value, out qValueResult)) {
        return qValueResult;
      }

      return -1;
    }
  }
}
