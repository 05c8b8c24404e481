/*
 * Builds ActionsPaneItemWrapper values for actions panes. The shorter CreateAction overloads
 * forward to the seven-argument one with a null tag, a null anchor id and false. That overload
 * creates a SyncAction bound to the callback, traces where it will be placed and wraps it.
 * Separators are wrapped without any id check. AggregateActions hands two wrapper lists to
 * OrderedListHelper to be merged.
 */
using System;
using System.Collections.Generic;

using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Presentation.Utils;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.Presentation
{
    public static class ScopeNodeActionHelper
    {
        public static ActionsPaneItemWrapper CreateAction(string id, string displayName, string description, SyncAction.SyncActionEventHandler callback)
        {
            return CreateAction(id, displayName, description, null, callback);
        }

        public static ActionsPaneItemWrapper CreateAction(string id, string displayName, string description, Object tag, SyncAction.SyncActionEventHandler callback)
        {
            return CreateAction(id, displayName, description, null, false, tag, callback);
        }

        public static ActionsPaneItemWrapper CreateAction(string id, string displayName, string description, string insertRelativeToId, bool insertBefore, Object tag, SyncAction.SyncActionEventHandler callback)
        {
            // An empty id is rejected as well as a null one, both with ArgumentNullException, so
            // every synced action carries a non-empty id.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            SyncAction syncAction = new SyncAction(displayName, description, -1, tag);
            syncAction.Triggered += callback;
            // Without an anchor the action is traced as appended, but insertBefore is still stored
            // on the wrapper unchanged.
            if (string.IsNullOrEmpty(insertRelativeToId))
            {
                Logger.TraceInfo(string.Format("CreateAction: {0}, {1}, {2} (append)", id, displayName, description));
            }
            else
            {
                // For example, insertBefore true with anchor "refresh" traces "(before refresh)".
                string beforeOrAfter = insertBefore ? "before" : "after";
                Logger.TraceInfo(string.Format("CreateAction: {0}, {1}, {2} ({3} {4})", id, displayName, description, beforeOrAfter, insertRelativeToId));
            }
            
            return new ActionsPaneItemWrapper(id, syncAction, insertRelativeToId, insertBefore);
        }

        public static ActionsPaneItemWrapper CreateActionSeparator(string id)
        {
            // Unlike CreateAction, this makes no id check, so a null or empty id is wrapped as
            // given.
            return new ActionsPaneItemWrapper(id, new ActionSeparator());
        }

        public static ActionsPaneItemWrapper CreateActionSeparator(string id, string insertRelativeToId, bool insertBefore)
        {
            return new ActionsPaneItemWrapper(id, new ActionSeparator(), insertRelativeToId, insertBefore);
        }

        public static IList<ActionsPaneItemWrapper> AggregateActions(IList<ActionsPaneItemWrapper> actions, IList<ActionsPaneItemWrapper> extensionActions)
        {
            return OrderedListHelper.AggregateLists(actions, extensionActions);
        }
    }
}
