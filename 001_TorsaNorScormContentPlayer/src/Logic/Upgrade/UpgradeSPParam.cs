/*
 * Stored-procedure parameter that normalizes its value before handing it to SPParam. The checks
 * run in order and the first match wins. For int-castable types, values that are not a string,
 * integer or enum are converted with ParserUtil.ConvertToInt. For BIT, values that are not an int
 * or bool also go through ConvertToInt. For long-castable types, values that are not an integer or
 * enum are converted with ConvertToLong. Null, and anything matching no check, passes through
 * unchanged.
 */
using System;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public class UpgradeSPParam : SPParam
    {
        public UpgradeSPParam(string paramName, object paramValue, SPParamType paramType)
            : base(paramName, PreNormalizeParameterValue(paramValue, paramType), paramType)
        { }

        private static object PreNormalizeParameterValue(object value, SPParamType pType)
        {
            if (value == null)
            {
                return value;
            }

            // Example: a decimal 5m for an int-castable type is neither a string, an integer nor
            // an enum, so it goes to ConvertToInt. An int 5 passes through untouched.
            bool isAnInteger = value is long || value is int || value is short || value is byte;

            if(SPParamTypeHelper.CanCastToInt(pType) && !(value is string) && !isAnInteger && !(value is Enum))
            {
                return ParserUtil.ConvertToInt(value);
            }
            
            if(pType == SPParamType.BIT && !(value is int) && !(value is bool))
            {
                return ParserUtil.ConvertToInt(value);
            }

            if (SPParamTypeHelper.CanCastToLong(pType) && !isAnInteger && !(value is Enum))
            {
                return ParserUtil.ConvertToLong(value);
            }

            return value;
        }
    }
}
