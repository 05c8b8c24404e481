using System;
using System.Collections;
using System.Collections.Generic;


namespace Obrotro.Console.Common
{
    /// <summary>
    /// Enumerates a collection of error messages, sorted by the order they were added.
    /// </summary>
    public class UIErrorCollection : IEnumerable<string>
    {
        /// <summary>
        /// Holds strings and exceptions mixed together, in the order they were added.
        /// </summary>
        private readonly IList _errors;

        /// <summary>
        /// Creates an error collection with one exception.
        /// </summary>
        /// <param name="exception">An exception that is used to create an error message.</param>
        public UIErrorCollection(Exception exception)
            : this()
        {
            Add(exception);
        }
        
        /// <summary>
        /// Initializes a new instance of the UIErrorCollection class.
        /// </summary>
        public UIErrorCollection()
        {
            _errors = new ArrayList();
        }

        /// <summary>
        /// Adds an exception to the error list. 
        /// </summary>
        /// <param name="errorException">An exception that is used to create an error message.</param>
        public void Add(Exception errorException)
        {
            _errors.Add(errorException);
        }

        /// <summary>
        /// Adds an error message to the error list.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        public void Add(string errorMessage)
        {
            _errors.Add(errorMessage);
        }

        /// <summary>
        /// Adds an error message to the error list.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="errorException">The exception associated with the error.</param>
        public void Add(string errorMessage, Exception errorException)
        {
            _errors.Add(errorMessage);
        }

        /// <summary>
        /// Gets the number of entries in the error collection.
        /// </summary>
        public int Count
        {
            get { return _errors.Count; }
        }

        /// <summary>
        /// True if the error occured because of an exception that can be rethrown.
        /// </summary>
        public bool ErrorIsException
        {
            // True only when the single entry is an exception. Any second entry makes this false.
            get { return _errors.Count == 1 && _errors[0] is Exception; }
        }

        /// <summary>
        /// Gets the exception if the error is exception type, else NULL.
        /// </summary>
        public Exception ErrorException
        {
            // Null when there is not exactly one entry, or when that entry is a message.
            get { return (_errors.Count == 1) ? _errors[0] as Exception : null; }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An error message for each exception and message that has be added to the collection, in chronological order.</returns>
        public IEnumerator<string> GetEnumerator()
        {
            foreach (var error in _errors)
            {
                // Either a string or an exception
                string errorMessage = error as string;
                // Messages are returned verbatim. Exceptions are turned into text only at
                // enumeration time.
                if (errorMessage != null)
                    yield return errorMessage;
                else
                    yield return ExceptionHelper.GetFriendlyExceptionMessage((Exception)error);
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An error message for each exception and message that has be added to the collection, in chronological order.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
