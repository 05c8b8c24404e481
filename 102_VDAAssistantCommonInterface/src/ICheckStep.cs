using System.Collections.Generic;

namespace VDAAssistant.CommonInterface
{
    /// <summary>
    /// One check item; the process reads its Result, Message and ExecutedSteps after StartStep
    /// returns.
    /// </summary>
    public interface ICheckStep
    {
        /// <summary>
        /// The step number of the item.
        /// </summary>
        int StepNumber { get; set; }

        /// <summary>
        /// Item type.
        /// </summary>
        CheckType FlowType { get; set; }

        /// <summary>
        /// Item name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Detailed description of item.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Item check status.
        /// </summary>
        bool IsFinished { get; set; }

        /// <summary>
        /// If the item need admin privilege.
        /// </summary>
        bool NeedsAdminPrivilege { get; set; }

        /// <summary>
        /// Item check result.
        /// </summary>
        CheckStatus Result { get; set; }

        /// <summary>
        /// Detailed information of item check process.
        /// </summary>
        List<CheckStepResult> ExecutedSteps { get; set; }

        /// <summary>
        /// Output message.
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// Official reference link.
        /// </summary>
        string RefLink { get; set; }

        /// <summary>
        /// Official reference link text.
        /// </summary>
        string RefLinkText { get; set; }

        /// <summary>
        /// Add a reference link and show it.
        /// </summary>
        string IsShowTooltip { get; }

        /// <summary>
        /// Reference link tooltips.
        /// </summary>
        string TooltipText { get; set; }

        /// <summary>
        /// Runs the check and is expected to fill Result, Message and ExecutedSteps.
        /// </summary>
        void StartStep();

        /// <summary>
        /// Free-form values shared with the step; keys and value types are set by the
        /// implementations.
        /// </summary>
        Dictionary<string, object> Data { get; set; }

        /// <summary>
        /// Attempt auto-fix for item.
        /// </summary>
        AutoFixResult FixIt();
    }
}
