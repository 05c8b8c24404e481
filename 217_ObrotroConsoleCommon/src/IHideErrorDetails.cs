/*
 * Exposes whether error details should be hidden, through one read-only flag.
 */
using System;

namespace Obrotro.Console.Common
{
    public interface IHideErrorDetails
    {
        bool HideErrorDetails { get; }
    }
}
