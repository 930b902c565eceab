/*
 * Picks one of two fixed types based only on whether a declared-type value is present. Any
 * non-null value selects WhenFieldExists, including an empty string or an unknown name, and null
 * selects WhenFieldDoesNotExist.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public class FieldExistsLookupStrategy : ISubclassLookupStrategy
    {
        public System.Type WhenFieldExists { get; private set; }
        public System.Type WhenFieldDoesNotExist { get; private set; }

        public FieldExistsLookupStrategy(Type whenFieldExists, Type whenFieldDoesNotExist)
        {
            WhenFieldExists = whenFieldExists;
            WhenFieldDoesNotExist = whenFieldDoesNotExist;
        }

        public Type ResolveSubclass(string declaredType)
        {
            if (declaredType != null)
            {
                return WhenFieldExists;
            }
            return WhenFieldDoesNotExist;
        }
    }
}
