using System.Collections.Generic;
using System.Globalization;
using Obrotro.DeliveryServices.PasswordManager.Configuration.Model;
using Obrotro.DeliveryServices.PasswordManager.SoapClient.Generated;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager
{
    /// <summary>
    /// Different operations that the Password Manager Component can do
    /// </summary>
    public enum SelfServiceAccountManagementTask
    {
        /// <summary>
        /// None is the default value, 0, so an unset Task reads as None.
        /// </summary>
        None,
        /// <summary>
        /// Values are implicit and follow declaration order, so inserting or reordering members
        /// changes the numbers behind ResetPassword, UnlockAccount and EnrollSecurityQuestions.
        /// </summary>
        ResetPassword,
        UnlockAccount,
        EnrollSecurityQuestions
    }

    /// <summary>
    /// Interacts with the password manager
    /// </summary>
    public interface IPasswordManager
    {
        /// <summary>
        /// Gets or sets the task the password manager service is performing
        /// </summary>
        SelfServiceAccountManagementTask Task { get; set; }

        /// <summary>
        /// Gets the password manager settings specific to the current user, for the current task
        /// </summary>
        PasswordManagerSettings Settings { get; }

        /// <summary>
        /// Gets the total number of security questions
        /// </summary>
        int NumberOfQuestions { get; }

        /// <summary>
        /// Gets the total number of security questions the user still needs to answer
        /// </summary>
        int CurrentQuestionNumber { get; }

        /// <summary>
        /// Gets if the text stored in a field should be masked or not
        /// </summary>
        bool MaskAnswerFields { get; }

        /// <summary>
        /// Gets if the force enrollment flag is set - when set to true reset and unlock functions won't complete until user has completed enrollment.
        /// </summary>
        bool RequireAnswerConfirmation { get; }

        /// <summary>
        /// Gets if the session is currently authenticated - if a password has been validated.
        /// </summary>
        bool IsAuthenticated { get; }

        /// <summary>
        /// Gets or sets the cultures supported by the current client
        /// </summary>
        IEnumerable<CultureInfo> Cultures { get; set; }

        /// <summary>
        /// Validates the username using the Password Manager Service
        /// </summary>
        /// <param name="username">the username to validate</param>
        /// <param name="domain">the domain to validate against</param>
        void ValidateUser(string username, string domain);

        /// <summary>
        /// Gets the next question the user must answer
        /// </summary>
        string Question();

        /// <summary>
        /// Provide an answer to a question
        /// </summary>
        void Answer(string answer);

        /// <summary>
        /// Instructs the Password Manager Service to unlock the user's account
        /// </summary>
        void UnlockAccount();

        /// <summary>
        /// Instructs the Password Manager Service to reset the user's password
        /// </summary>
        /// <param name="newPassword">new password</param>
        void ResetPassword(string newPassword);

        /// <summary>
        /// Validates the enrollment user using the Password Manager Service
        /// </summary>
        /// <param name="username">the valid username</param>
        /// <param name="domain">the valid domain</param>
        /// <param name="password">user password to validate</param>
        void ValidateEnrollmentUser(string username, string domain, string password);

        /// <summary>
        /// Gets the enrollment question from password manager to be answered in SSPR Self Service UI
        /// </summary>
        /// <returns>Enrollment Question</returns>
        QuestionGroup GetEnrollmentQuestion();

        /// <summary>
        /// Provides the enrollment answer to a question
        /// </summary>
        /// <param name="answer">the answer provided by user</param>
        /// <param name="question">question for whom answer is provided</param>
        void AnswerEnrollmentQuestion(string answer, Question question);

        /// <summary>
        /// Method to rollback last enrolment set
        /// </summary>
        void RollbackEnrollmentAnswer();

        /// <summary>
        /// Query password manager if the user is configured to answer security questions, or if the user is configured to use windows authentication.
        /// </summary>
        /// <param name="username">the username of the client attempting to use self service account management</param>
        /// <param name="domain">the domain of the client attempting to use self service account management</param>
        /// <returns>returns an integer vaule corresponding to the security mode that password manager is configured for the user. See enum WinAppConfigurationParameters for valid values</returns>
        int QueryUserConfiguration(string username, string domain);
    }
}
