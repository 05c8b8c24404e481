// The suite's shared code-analysis tokens: the category, rule id and justification strings that
// the parts pass to SuppressMessage. Partial, so a part that names further tokens adds them in a
// file of its own.
namespace Obrotro.ExtendedDiagnostics.Tokens
{
    public static partial class FxCopRules
    {
        public const string MicrosoftDesignUsageRulesCategory = "Microsoft.Usage";
        public const string MicrosoftUsageCategory = "Microsoft.Usage";

        public const string ProvideCorrectArgumentsToFormattingMethodsRule = "CA2241:ProvideCorrectArgumentsToFormattingMethods";
        public const string DisposeObjectsBeforeLosingScopeRule = "CA2000:DisposeObjectsBeforeLosingScope";

        public const string IReplacedByFxCopRule = "Covered by the replacing FxCop rule.";
        public const string ObjectOwnershipTransferedJustification = "Ownership of the object is transferred to its new owner, which disposes it.";
    }
}
