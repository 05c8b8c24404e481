/*
 * Records alerts against targets in a Result. Each activate or deactivate call first links the
 * alerts and the targets. Every target is added to the Result list for its type and every alert to
 * Alerts. One Reference is built, holding a fresh number followed by the Refs of the targets and
 * then of the alerts. That Reference is stored in Refs, and its number is appended to
 * ActivateAlerts or DeactivateAlerts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.SmartChecks.CheckObjectModel
{
    public static class ResultExtensions
    {
        public static void 
        ActivateAlertsOnTarget(this Result result, ICollection<Alert> alerts, Entity target)
        {
            ActivateAlertsOnTarget(result, alerts, new List<Entity>() { target });
        }

        public static void
        ActivateAlertsOnTarget(this Result result, ICollection<Alert> alerts, ICollection<Entity> targets)
        {
            var refForLinkedAlertAndTarget = LinkAlertsAndTarget(result, alerts, targets);
            if (refForLinkedAlertAndTarget != null)
            {
                result.ActivateAlerts.Add(refForLinkedAlertAndTarget);
            }
        }


        public static void 
        DeactivateAlertsOnTarget(this Result result, ICollection<Alert> alerts, Entity target)
        {
            var refForLinkedAlertAndTarget = LinkAlertsAndTarget(result, alerts, new List<Entity>() { target } );
            if (refForLinkedAlertAndTarget != null)
            {
                result.DeactivateAlerts.Add(refForLinkedAlertAndTarget);
            }
        }

        public static void
        DeactivateAlertsOnTarget(this Result result, ICollection<Alert> alerts, ICollection<Entity> targets)
        {
            var refForLinkedAlertAndTarget = LinkAlertsAndTarget(result, alerts, targets);
            if (refForLinkedAlertAndTarget != null)
            {
                result.DeactivateAlerts.Add(refForLinkedAlertAndTarget);
            }
        }

        private static Reference
        LinkAlertsAndTarget(Result result, ICollection<Alert> alerts, ICollection<Entity> targets)
        {
            // If alerts or targets is null or empty, nothing is added anywhere and null is
            // returned, so the callers record no activation.
            if (alerts != null && (0 < alerts.Count) && targets != null && (0 < targets.Count))
            {
                // Example: targets with Refs 5 and 7 and one alert with Ref 9 give [12, 5, 7, 9]
                // when the new number is 12; the first target's Ref is not repeated because the
                // sequence skips duplicates.
                var mappedRef = Reference.CreateWithEntity(targets.First());
                foreach (Entity entity in targets)
                {
                    // Dispatch on the runtime type picks the matching AddTarget overload; an
                    // entity of any other type has no overload, and the call fails at run time.
                    AddTarget(result, entity as dynamic);
                    mappedRef.Add(entity);
                }

                foreach (Alert alert in alerts)
                {
                    result.Alerts.Add(alert);
                    // The cast yields null for an alert that is not an Entity, and Reference.Add
                    // ignores null.
                    mappedRef.Add(alert as Entity);
                }
                result.Refs.Add(mappedRef);
                return (mappedRef);
            }
            return null;
        }

        private static void 
        AddTarget(Result r, XdSite target)
        {
            r.XdSites.Add(target);
        }


        private static void 
        AddTarget(Result r, Machine target)
        {
            r.Machines.Add(target);
        }


        private static void 
        AddTarget(Result r, XdMcat target)
        {
            r.XdMcats.Add(target);
        }
    }
}
