namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.CustomizationPoints
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;
    using Tracer = Obrotro.DeliveryServices.Diagnostics.Tracer;

    /// <summary>
    /// A base class which specific typed customization points build upon.
    /// </summary>
    /// <typeparam name="TModifier">The extension point interface.</typeparam>
    public abstract class BaseCustomizationPoint<TModifier>
        where TModifier : class, IResultModifier
    {
        #region Constants and Fields

        /// <summary>
        /// Gets the Tracer.
        /// </summary>
        protected static readonly Tracer Tracer = ModifierTrace.Tracer;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseCustomizationPoint{TModifier}"/> class.
        /// </summary>
        /// <param name="modifier">The modifier.</param>
        /// <param name="customizationPointName">Name of the customization point.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="customizationPointName"/> is null.</exception>
        protected BaseCustomizationPoint(TModifier modifier, string customizationPointName)
        {
            // Empty is rejected as well as null, although both raise ArgumentNullException; the
            // name feeds the tracing prefix and the failure logs.
            if (string.IsNullOrEmpty(customizationPointName))
            {
                throw new ArgumentNullException("customizationPointName");
            }

            // A null modifier is allowed and means no customization is configured; every entry
            // point then returns the original value untouched.
            this.Modifier = modifier;
            this.CustomizationPointName = customizationPointName;
            // Example: a point named "HdxRouting" traces as "[Customization(HdxRouting)]: ", and
            // messages are appended directly after that trailing space.
            this.TracingPrefix = string.Format("[Customization({0})]: ", customizationPointName);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the tracing prefix.
        /// </summary>
        /// <value>
        /// The tracing prefix.
        /// </value>
        public string TracingPrefix { get; private set; }

        /// <summary>
        /// Gets the name of the customization point.
        /// </summary>
        /// <value>
        /// The name of the customization point.
        /// </value>
        public string CustomizationPointName { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is a null modifier.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is a null modifier; otherwise, <c>false</c>.
        /// </value>
        public bool IsNullModifier
        {
            get { return this.Modifier == null; }
        }

        /// <summary>
        /// Gets the modifier.
        /// </summary>
        /// <value>
        /// The modifier.
        /// </value>
        protected TModifier Modifier { get; private set; }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Executes the modifier.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="originalValue"> The original value.</param>
        /// <param name="modify"> The modify which takes originalValue and CustomizationContextData as input and returns the modified value.</param>
        /// <returns>
        /// The modified result.
        /// </returns>
        public T ExecuteModifier<T>(T originalValue, Func<T, CustomizationContextData, T> modify)
        {
            // With no modifier the delegate is never invoked, so the current customization context
            // is not fetched either.
            if (this.IsNullModifier)
            {
                Tracer.WriteVerbose("{0} No customization applied.", this.TracingPrefix);
                return originalValue;
            }

            try
            {
                // The check avoids calling ToString on possibly large values when verbose tracing
                // is off.
                if (Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose("{0} Value before: {1}", this.TracingPrefix, ToSafeString(originalValue));
                }

                // The context is read at call time, so it reflects the current request rather than
                // anything captured when this instance was built.
                var modifiedValue = modify(originalValue, CustomizationContextDataExtensions.GetCurrentContext());

                if (Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose("{0} Value after: {1}", this.TracingPrefix, ToSafeString(modifiedValue));
                }

                return modifiedValue;
            }
            catch (Exception e)
            {
                // Unlike Modify, this path ignores ReturnOriginalValueOnFailure and never falls
                // back; every exception is logged and rethrown unchanged.
                Tracer.WriteError("{0} Exception thrown: {1} inner exception: {2}", this.TracingPrefix, e, e.InnerException);
                ModifiersLogger.LogValidationFailed(this.CustomizationPointName, e);
                // we don't know what caller wants to do with the exception
                // we don't know if caller wants to continue or stop as long as he doens;t get his modified value back.
                // thus, it makes sense to let caller handle this exception
                throw;
            }
        }

        /// <summary>
        /// Modifies the specified original message.
        /// </summary>
        /// <typeparam name="TCaller">
        /// The caller type.
        /// </typeparam>
        /// <typeparam name="TContract">
        /// The type of contract.
        /// </typeparam>
        /// <param name="original">
        /// The original message.
        /// </param>
        /// <param name="modify">The modify.</param>
        /// <param name="toContract">
        /// The convert caller to contract.
        /// </param>
        /// <param name="fromContract">
        /// The convert back to caller.
        /// </param>
        /// <param name="extendedValidator">
        /// The validation code which can be enabled/disabled via the configuration file.
        /// ex: BuiltInValidation can be enabled/disabled via the "ValidationsEnabled" property.
        /// </param>
        /// <param name="allowNullResult">
        /// if set to <c>true</c> [allow null result].
        /// </param>
        /// <param name="basicValidator"></param>
        /// <returns>
        /// The customized original.
        /// </returns>
        /// <exception cref="UserCodeException">
        /// </exception>
        protected TCaller Modify<TCaller, TContract>(TCaller original, Func<TContract, TContract> modify, Func<TCaller, TContract> toContract, Func<TContract, TCaller> fromContract, Action<TContract> extendedValidator, bool allowNullResult = false, Action<TContract> basicValidator = null)
        {
            TContract customizedResult;

            // Checked first, because every later step reads properties of Modifier and would fail
            // on a null modifier.
            if (this.IsNullModifier)
            {
                Tracer.WriteVerbose("{0} No customizations applied", this.TracingPrefix);
                return original;
            }

            try
            {
                // The conversion to the contract type is inside the try, so a converter failure is
                // treated like a failure in the extension code.
                var wrapper = toContract(original);
                customizedResult = modify(wrapper);
            }
            catch (Exception e)
            {
                // The second argument tells the logger whether this failure will propagate to the
                // caller.
                ModifiersLogger.LogExceptionThrownInCustomizationCode(e, !this.Modifier.ReturnOriginalValueOnFailure);

                if (this.Modifier.ReturnOriginalValueOnFailure)
                {
                    Tracer.WriteWarning("{0} Customization thrown an exception. Reverting to original value. Exception was {1}", this.TracingPrefix, e);
                    return original;
                }

                // The user-code exception is kept as the inner exception so the original stack
                // survives.
                throw new UserCodeException(string.Format("{0} Exception thrown in user code", this.TracingPrefix), e);
            }

            // Nulls are rejected before any validator runs, so validators only see null when
            // allowNullResult is true.
            if (customizedResult == null && !allowNullResult)
            {
                ModifiersLogger.LogReturnedNullResult(this.CustomizationPointName);

                if (this.Modifier.ReturnOriginalValueOnFailure)
                {
                    ModifierTrace.Tracer.WriteWarning("{0} Customization returned null. Reverting to original value.", this.TracingPrefix);
                    return original;
                }

                var message = this.TracingPrefix + "Customization returned null.";
                Tracer.WriteError(message);
                throw new ValidationException(message);
            }

            // Basic validation runs regardless of RunExtendedValidation, which makes it the check
            // that cannot be turned off.
            if (basicValidator != null)
            {
                // VerifyResult returns false only when fallback is enabled; otherwise it throws,
                // so this return is the fallback path.
                if (!this.VerifyResult(() => basicValidator(customizedResult)))
                {
                    return original;
                }
            }

            // Extended validation is optional, so with it off an unvalidated result passes
            // straight to fromContract.
            if (this.Modifier.RunExtendedValidation)
            {
                if (!this.VerifyResult(() => extendedValidator(customizedResult)))
                {
                    return original;
                }
            }

            // Conversion back happens only after validation, and a failure here is not caught or
            // logged by this method.
            return fromContract(customizedResult);
        }

        /// <summary>
        /// A helper function for modifiers that do not need any neotiations with the consumer
        /// code it accepts customized results as is
        /// </summary>
        /// <typeparam name="T">Both original and Customized result type</typeparam>
        /// <param name="original">Original Value</param>
        /// <param name="modify">The function which consumer code passed to modify the original value</param>
        /// <param name="validator">The customization point specific validator which ensures that the customized result matches the expected output contract</param>
        /// <param name="allowNullResult">Defaults to False, It can be enabled when null is a allowed valid result ex; IGatewaySelectionModifier.SelectGateway can be used to set gateway selection to null to force a call home</param>
        /// <returns>The customized result</returns>
        protected T Modify<T>(T original, Func<T, T> modify, Action<T> validator, bool allowNullResult = false)
        {
            // Identity converters let the same pipeline serve points whose caller and contract
            // types are the same.
            Func<T, T> identity = x => x;
            // No basic validator is passed, so for these points all validation depends on
            // RunExtendedValidation.
            return this.Modify(original, modify, identity, identity, validator, allowNullResult);
        }

        /// <summary>
        /// Verifies the result.
        /// </summary>
        /// <param name="verificationAction">
        /// The verification action.
        /// </param>
        /// <returns>
        /// True if validation succeeded, otherwise false.
        /// </returns>
        /// <exception cref="ValidationException">Thrown if validation fails and the modifier forbids to return the 
        /// original value on validation error.</exception>
        protected bool VerifyResult(Action verificationAction)
        {
            try
            {
                verificationAction();
            }
            catch (Exception e)
            {
                // With fallback enabled every validation failure, of any exception type, becomes a
                // false return and is traced only as a warning.
                if (this.Modifier.ReturnOriginalValueOnFailure)
                {
                    ModifierTrace.Tracer.WriteWarning(
                        "Validation failed: {0}. Using original value.",
                        e);
                    return false;
                }

                // Rethrow a validation exception if the test sight already thrown it
                // to avoid nested validation exceptions
                if (e is ValidationException)
                {
                    throw;
                }

                // Other exception types are wrapped so callers only have to catch
                // ValidationException.
                throw new ValidationException("Validation failed", e);
            }

            return true;
        }

        /// <summary>
        /// Throws an <see cref="ValidationException"/>.
        /// </summary>
        /// <param name="errorFormat">An error message format string. May contain placeholders.</param>
        /// <param name="args">Arguments to be formatted into placeholders.</param>
        /// <exception cref="ValidationException">Thrown always.</exception>
        protected void Fail(string errorFormat, params object[] args)
        {
            // The args are used only for formatting; a malformed format string throws
            // FormatException here instead of ValidationException.
            string message = string.Format(errorFormat, args);
            throw new ValidationException(message);
        }

        /// <summary>
        /// Throws an <see cref="ValidationException"/> if the condition holds.
        /// </summary>
        /// <param name="condition">The condition to test.</param>
        /// <param name="errorFormat">An error message format string. May contain placeholders.</param>
        /// <param name="args">Arguments to be formatted into placeholders.</param>
        /// <exception cref="ValidationException">Thrown if <paramref name="condition"/> is true.</exception>
        protected void FailIf(bool condition, string errorFormat, params object[] args)
        {
            if (condition)
            {
                this.Fail(errorFormat, args);
            }
        }

        /// <summary>
        /// Throws an <see cref="ValidationException"/> if the given value is null.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="errorFormat">An error message format string. May contain placeholders.</param>
        /// <param name="args">Arguments to be formatted into placeholders.</param>
        /// <exception cref="ValidationException">Thrown if <paramref name="value"/> is null.</exception>
        protected void FailIfNull<T>(T value, string errorFormat, params object[] args)
            where T : class
        {
            this.FailIf(value == null, errorFormat, args);
        }

        /// <summary>
        /// Throws an <see cref="ValidationException"/> if the given sequence contains one or more items or the sequence itself is null.
        /// </summary>
        /// <param name="values">The items to test.</param>
        /// <param name="errorFormat">An error message format string. May contain placeholders.</param>
        /// <param name="args">Arguments to be formatted into placeholders.</param>
        /// <exception cref="ValidationException">Thrown if one or more items in <paramref name="values"/> are null or <paramref name="values"/> itself is null.</exception>
        protected void FailIfAnyNull<T>(IEnumerable<T> values, string errorFormat, params object[] args)
            where T : class
        {
            // Any enumerates the sequence, so a lazily evaluated sequence is enumerated here and
            // again by any later caller.
            this.FailIf(values == null || values.Any(v => v == null), errorFormat, args);
        }

        /// <summary>
        /// Throws an <see cref="ValidationException"/> if any item of the given sequence passes the given test.
        /// </summary>
        /// <param name="values">The items to test.</param>
        /// <param name="test">The test condition.</param>
        /// <param name="errorFormat">An error message format string. May contain placeholders.</param>
        /// <param name="args">Arguments to be formatted into placeholders.</param>
        /// <exception cref="ValidationException">Thrown if one or more items in <paramref name="values"/> pass <paramref name="test"/>.</exception>
        protected void FailIfAny<T>(IEnumerable<T> values, Func<T, bool> test, string errorFormat, params object[] args)
            where T : class
        {
            // A null sequence passes this check; pair it with a null check when null must be
            // rejected.
            this.FailIf(values != null && values.Any(test), errorFormat, args);
        }

        /// <summary>
        /// Throws an <see cref="ValidationException"/> if the given string is null or empty.
        /// </summary>
        /// <param name="value">The string to check.</param>
        /// <param name="errorFormat">An error message format string. May contain placeholders.</param>
        /// <param name="args">Arguments to be formatted into placeholders.</param>
        /// <exception cref="ValidationException">Thrown if <paramref name="value"/> is null or empty.</exception>
        protected void FailIfNullOrEmpty(string value, string errorFormat, params object[] args)
        {
            this.FailIf(string.IsNullOrEmpty(value), errorFormat, args);
        }

        /// <summary>
        /// Throws an <see cref="ValidationException"/> if the given sequence is null or does not contain any item.
        /// </summary>
        /// <param name="values">The sequence to check.</param>
        /// <param name="errorFormat">An error message format string. May contain placeholders.</param>
        /// <param name="args">Arguments to be formatted into placeholders.</param>
        /// <exception cref="ValidationException">Thrown if <paramref name="values"/> is null or empty.</exception>
        protected void FailIfNullOrEmpty<T>(IEnumerable<T> values, string errorFormat, params object[] args)
        {
            // Any stops at the first item, so only one element is read from a non-empty sequence.
            this.FailIf(values == null || !values.Any(), errorFormat, args);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Convert objects to safe string
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="originalValue"></param>
        /// <returns></returns>
        private static string ToSafeString<T>(T originalValue)
        {
            // Null becomes "(null)" so the trace still shows an entry when a value is missing.
            return originalValue != null ? originalValue.ToString() : "(null)";
        }

        #endregion
    }
}
