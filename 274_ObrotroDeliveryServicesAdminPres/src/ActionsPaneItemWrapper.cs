/*
 * Pairs an MMC actions-pane item with a string id, an optional anchor id and a before/after flag.
 * It implements IOrderedListItem so the wrapper can be passed to ordered-list aggregation. All
 * four values are set once in the constructor and can only be read afterwards.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;

using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Presentation
{
    [SuppressMessage(Obrotro.ExtendedDiagnostics.Tokens.FxCopRules.MicrosoftDesignUsageRulesCategory, Obrotro.ExtendedDiagnostics.Tokens.FxCopRules.ProvideCorrectArgumentsToFormattingMethodsRule,
        Justification = Obrotro.ExtendedDiagnostics.Tokens.FxCopRules.IReplacedByFxCopRule)]
    public class ActionsPaneItemWrapper : IOrderedListItem
    {
        /// <summary>
        /// Passing null and false leaves the item without an anchor, so it carries no relative
        /// placement.
        /// </summary>
        public ActionsPaneItemWrapper(string id, ActionsPaneItem actionsPaneItem)
        : this(id, actionsPaneItem, null, false)
        {
        }

        public ActionsPaneItemWrapper(string id, ActionsPaneItem actionsPaneItem, string insertRelativeToId, bool insertBefore)
        {
            Id = id;
            ActionsPaneItem = actionsPaneItem;
            InsertRelativeToId = insertRelativeToId;
            InsertBefore = insertBefore;
        }

        public string Id { get; private set; }

        public ActionsPaneItem ActionsPaneItem { get; private set; }

        public string InsertRelativeToId { get; private set; }

        public bool InsertBefore { get; private set; }
    }
}
