/*
 * Holds the resource keys used to look up the password manager's localized text. Each key is the
 * bundle prefix joined to an entry name, so QuestionNumberKey becomes
 * "PasswordManager:QuestionNumberText". The keys are compile-time constants, which lets them be
 * used in attributes and switch cases.
 */
namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Messages
{
    public class PasswordManagerMessage
    {
        public const string BaseName = "PasswordManager";

        /// <summary>
        /// The colon separates the bundle name from the entry name, so every key below starts with
        /// "PasswordManager:".
        /// </summary>
        public const string ResourceBundle = BaseName + ":";

        public const string QuestionNumberKey = ResourceBundle + "QuestionNumberText";
        public const string IncorrectAnswerKey = ResourceBundle + "IncorrectAnswerText";
        public const string InvalidAnswerKey = ResourceBundle + "InvalidAnswerText";
        /// <summary>
        /// Not every value ends in "Text" the way its constant name does, so a lookup must use the
        /// exact constant value and not a name rebuilt from the constant.
        /// </summary>
        public const string DifferentAnswersKey = ResourceBundle + "DifferentAnswers";
        /// <summary>
        /// These constants have no "Key" suffix, but they are still resource keys built the same
        /// way as the others.
        /// </summary>
        public const string FailedNotSamAccountName = ResourceBundle + "FailedNotSamAccountName";
        public const string SelfServiceLockedOut = ResourceBundle + "SelfServiceLockedOut";
        public const string AllowedAttemptsReached = ResourceBundle + "AllowedAttemptsReached";
        public const string InvalidPasswordKey = ResourceBundle + "InvalidPassword";
        public const string AllQuestionsAnsweredResetPasswordSucceededKey = ResourceBundle + "AllQuestionsAnsweredResetPasswordSucceeded";
        public const string AllQuestionsAnsweredUnlockAccountSucceededKey = ResourceBundle + "AllQuestionsAnsweredUnlockAccountSucceeded";
        public const string DomainUserAssistiveTextKey = ResourceBundle + "DomainUserAssistiveText";
        public const string MinimumNumberOfCharactersRequiredKey = ResourceBundle + "MinimumNumberOfCharactersRequired";
        public const string InvalidEnrollmentAnswerTextKey = ResourceBundle + "InvalidEnrollmentAnswerText";
        public const string TaskDeniedTextKey = ResourceBundle + "TaskDeniedText";
        public const string SecurityQuestionEnrollmentSucceeded = ResourceBundle + "SecurityQuestionEnrollmentSucceeded";
        public const string SecurityQuestionEnrollmentFailed = ResourceBundle + "SecurityQuestionEnrollmentFailed";
    }
}
