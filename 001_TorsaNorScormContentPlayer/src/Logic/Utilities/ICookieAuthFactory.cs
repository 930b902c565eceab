/*
 * Declares a builder of string cookie values that grant access to content at a given absolute URI.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Utilities
{
    public interface ICookieAuthFactory
    {
        IDictionary<string, string> BuildContentAuthCookieValues(Uri protectedAbsoluteUri);
    }
}
