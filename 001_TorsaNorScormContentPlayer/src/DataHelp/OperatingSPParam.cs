/*
 * Models a named parameter with a value and optional type that also carries a comparison operator,
 * defaulting to equality. The operator is kept across renamed copies and is turned into an
 * SQL-style symbol or keyword. That text is appended in braces to the type string the base class
 * builds.
 */
namespace TorsaNor.ScormContentPlayer.DataHelp
{
    public class OperatingSPParam : SPParam
    {
        public OperatingParamType ParamOperator { get; protected set; }

        /// <summary>
        /// Two-argument form: the operator falls back to EQUALS.
        /// </summary>
        public OperatingSPParam(string paramName, object paramValue)
            : this(paramName, paramValue, OperatingParamType.EQUALS)
        {
        }

        public OperatingSPParam(string paramName, object paramValue, OperatingParamType paramOperator)
            : base(paramName, paramValue)
        {
            ParamOperator = paramOperator;
        }

        public OperatingSPParam(string paramName, object paramValue, SPParamType paramType, OperatingParamType paramOperator)
            : base(paramName, paramValue, paramType)
        {
            ParamOperator = paramOperator;
        }

        /// <summary>
        /// Takes the base name, value and type from the EngineSPParam and attaches the given
        /// operator.
        /// </summary>
        public OperatingSPParam(EngineSPParam p, OperatingParamType op)
            : this(p.ParamBaseName, p.ParamValue, p.ParamType, op)
        {
        }

        /// <summary>
        /// Copy constructor behind GetRenamedCopy: the base receives the original and the new name,
        /// and the operator is copied here so a renamed copy keeps its comparison.
        /// </summary>
        protected OperatingSPParam(OperatingSPParam original, string newName)
            : base(original, newName)
        {
            ParamOperator = original.ParamOperator;
        }

        /// <summary>
        /// Overridden so renaming yields an OperatingSPParam with its operator rather than a plain
        /// SPParam.
        /// </summary>
        public override SPParam GetRenamedCopy(string newName)
        {
            return new OperatingSPParam(this, newName);
        }

        public string ParamOperatorString
        {
            get
            {
                // Fallback for any operator value not matched below, such as an integer cast to
                // the enum outside the eight listed members.
                string retVal = "OP_NOT_FOUND";

                if (ParamOperator == OperatingParamType.EQUALS)
                {
                    retVal = "=";
                }
                else if (ParamOperator == OperatingParamType.NOT_EQUALS)
                {
                    retVal = "!=";
                }
                else if (ParamOperator == OperatingParamType.GREATER_THAN)
                {
                    retVal = ">";
                }
                else if (ParamOperator == OperatingParamType.GREATER_THAN_OR_EQUAL)
                {
                    retVal = ">=";
                }
                else if (ParamOperator == OperatingParamType.LESS_THAN)
                {
                    retVal = "<";
                }
                else if (ParamOperator == OperatingParamType.LESS_THAN_OR_EQUAL)
                {
                    retVal = "<=";
                }
                else if (ParamOperator == OperatingParamType.IN)
                {
                    retVal = "IN";
                }
                else if (ParamOperator == OperatingParamType.LIKE)
                {
                    retVal = "LIKE";
                }

                return retVal;
            }
        }

        /// <summary>
        /// For GREATER_THAN_OR_EQUAL the result is the base string followed by "{&gt;=}".
        /// </summary>
        protected override string GetTypeString()
        {
            return base.GetTypeString() + "{" + ParamOperatorString + "}";
        }
    }
}
