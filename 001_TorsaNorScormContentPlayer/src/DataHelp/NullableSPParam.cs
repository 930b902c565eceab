/*
 * Defines an SPParam variant whose public constructors pass the stored value through
 * CanonicalizeNullValues after the base constructor runs, and whose renamed copies stay of this
 * type.
 */
namespace TorsaNor.ScormContentPlayer.DataHelp
{
    public class NullableSPParam : SPParam
    {
        public NullableSPParam(string paramName, object paramValue)
            : base(paramName, paramValue)
        {
            ParamValue = CanonicalizeNullValues(ParamValue, ParamType);
        }

        public NullableSPParam(string paramName, object paramValue, SPParamType paramType)
            : base(paramName, paramValue, paramType)
        {
            ParamValue = CanonicalizeNullValues(ParamValue, paramType);
        }

        /// <summary>
        /// Runs no CanonicalizeNullValues step of its own; GetRenamedCopy uses it.
        /// </summary>
        protected NullableSPParam(SPParam original, string newName)
            : base(original, newName)
        {
        }

        public override SPParam GetRenamedCopy(string newName)
        {
            return new NullableSPParam(this, newName);
        }
    }
}
