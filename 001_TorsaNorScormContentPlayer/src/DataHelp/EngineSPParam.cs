/*
 * Builds stored-procedure parameters typed by a schema lookup on their name, with null values
 * normalized for that type, and copies them under new names.
 */
using System;
using System.Data.Common;

using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;


namespace TorsaNor.ScormContentPlayer.DataHelp {
    public class EngineSPParam : SPParam {
        public EngineSPParam(String paramName, object paramValue)
        {
            InitializeSPParam(paramName, paramValue, SchemaInfo.Current.GetParamType(paramName));
            // This must follow initialization, since it reads the value and type set there.
            ParamValue = CanonicalizeNullValues(ParamValue, ParamType);
        }

        protected EngineSPParam(SPParam original, String newName)
            : base(original, newName) {}

        public override SPParam GetRenamedCopy(String newName)
        {
            return new EngineSPParam(this, newName);
        }

        static public SPParam CreateRenamedParameter(String baseParamName, String newName, object value)
        {
            // The type lookup uses baseParamName, and only the finished parameter is renamed.
            SPParam baseParam = new EngineSPParam(baseParamName, value);

            return baseParam.GetRenamedCopy(newName);
        }
    }
}
