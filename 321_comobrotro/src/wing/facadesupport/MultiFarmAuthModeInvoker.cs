/*
 * Validates an access token against a sequence of farm delegates. The MultiFarmAuthMode decides
 * when to stop and whether a farm that throws SourceIOException may be skipped. Invoke calls each
 * delegate in order and keeps the latest result. When no farm produced a result, it throws an
 * exception that wraps the first SourceIOException it caught.
 */
using System;
using System.Collections.Generic;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.types;

namespace com.obrotro.wing.facadesupport
{
    public class MultiFarmAuthModeInvoker
    {
        private readonly MultiFarmAuthMode multiFarmAuthMode;

        public MultiFarmAuthModeInvoker(MultiFarmAuthMode multiFarmAuthMode)
        {
            if (multiFarmAuthMode == null)
            {
                throw new ArgumentException("multiFarmAuthMode cannot be null!");
            }

            this.multiFarmAuthMode = multiFarmAuthMode;
        }

        public AccessTokenValidity Invoke(IEnumerable<MultiFarmDelegate> farms, AccessToken token)
        {
            SourceIOException sourceIOException = null;
            AccessTokenValidity result = null;
            // Stays true while no exception has been caught or every caught one is a
            // SourceUnavailableException. It decides which exception type EnsureNonError throws.
            bool onlySetExceptions = true;

            foreach (MultiFarmDelegate farmDelegate in farms)
            {
                try
                {
                    // Each farm that answers overwrites result, so after the loop it holds the
                    // latest answer, which may be a failed validation.
                    result = farmDelegate(token);

                    // In ANY mode the loop continues past failed validations until one succeeds.
                    // In every other mode, the first returned result ends the loop whatever its
                    // outcome. For example, in ANY mode with farm A failing and farm B succeeding,
                    // both are called and B's result is returned.
                    if (shallStopProcessing(result.ValidationResult.IsSuccess))
                    {
                        break;
                    }
                }
                catch (SourceIOException e)
                {
                    // Only ANY and ALL skip a farm that throws. Any other mode rethrows the
                    // exception unchanged.
                    if (!canContinueWhenFarmIsDown())
                    {
                        throw;
                    }

                    // Only the first exception is kept as the cause; later ones are dropped.
                    if (sourceIOException == null)
                    {
                        sourceIOException = e;
                    }

                    if (!(e is SourceUnavailableException))
                    {
                        onlySetExceptions = false;
                    }
                }
            }

            return EnsureNonError(result, onlySetExceptions, sourceIOException);
        }

        private bool canContinueWhenFarmIsDown()
        {
            return multiFarmAuthMode == MultiFarmAuthMode.ANY ||
                   multiFarmAuthMode == MultiFarmAuthMode.ALL;
        }

        private bool shallStopProcessing(bool hasSuccess)
        {
            return hasSuccess || multiFarmAuthMode != MultiFarmAuthMode.ANY;
        }

        private static AccessTokenValidity EnsureNonError(
            AccessTokenValidity result,
            bool onlySetExceptions,
            SourceIOException sourceIOException)
        {
            // Any result is returned as is, even when other farms threw.
            if (result != null) return result;
            // Two farms that both throw SourceUnavailableException lead to
            // SourceUnavailableException. If any farm threw another kind of SourceIOException,
            // SourceIOException is thrown instead. An empty farm sequence also leads to
            // SourceUnavailableException, with a null cause.
            if (onlySetExceptions)
            {
                throw new SourceUnavailableException("No farms were contactable", sourceIOException);
            }

            throw new SourceIOException("No farms returned a valid result", sourceIOException);
        }
    }
}
