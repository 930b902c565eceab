using System;
using System.Collections.Generic;
using System.Collections;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;

namespace TorsaNor.ScormContentPlayer.DataHelp {
    /// <summary>
    /// This parameter is not an actual parameter, but instead represents a list of parameters that share the same
    /// operand and value, but need to have different names (when sent to a stored procedure, for example).  All 
    /// names in the parameter name list are represented by the standin parameter name
    /// '[MultiNameOperatingSPParam]' and can be expanded to one parameter per name with GetAsParamList.
    /// </summary>
    public class MultiNameOperatingSPParam : OperatingSPParam, IMultiParameter
    {

        private const String MULTI_PARAM_NAME_STANDIN = "[MultiNameOperatingSPParam]";

        private IList<string> paramNameList;
        /// <summary>
        /// The setter replaces the list as given, without copying it, unlike the constructor.
        /// </summary>
        public IList<string> ParamNameList
        {
            get { return paramNameList; }
            set { paramNameList = value; }
        }

        /// <summary>
        /// Expands to one OperatingSPParam per name, each with this value and operator. For
        /// example, names a and b with value 5 give two parameters, a=5 and b=5.
        /// </summary>
        public IList<SPParam> GetAsParamList()
        {
            IList<SPParam> list = new List<SPParam>();
            foreach (string param in ParamNameList)
            {
                list.Add(new OperatingSPParam(param, this.ParamValue, this.ParamOperator));
            }
            return list;
        }

        public MultiNameOperatingSPParam(IList<string> paramNames, object value) : this(paramNames, value, OperatingParamType.EQUALS) { }

        public MultiNameOperatingSPParam(IList<string> paramNames, object value, OperatingParamType paramType)
            : base(MULTI_PARAM_NAME_STANDIN, value, paramType) {
            // The names are copied, so later changes to the caller's list do not affect this
            // parameter.
            this.paramNameList = new List<string>(paramNames);
        }
    }
}
