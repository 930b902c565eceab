/*
 * Wraps several OperatingSPParam items as one parameter under a fixed marker name, and hands them
 * back either as the held list or as a new SPParam list.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;

namespace TorsaNor.ScormContentPlayer.DataHelp
{
    public class OrOperatingSPParam : OperatingSPParam, IMultiParameter
    {
        private IList<OperatingSPParam> operatingSpParamsList;
 
      	private const string OR_OPERATOR_NAME_STANDIN = "[OrOperatingSPParam]";
 
      	public IList<OperatingSPParam> GetOperatingParams()
      	{
          	return operatingSpParamsList;
      	}

      	/// <summary>
      	/// The list needs at least one item, since item 0 gives the base its value; the list is
      	/// kept by reference, so later changes to it show through.
      	/// </summary>
      	public OrOperatingSPParam(IList<OperatingSPParam> operatingSpParams) : base(OR_OPERATOR_NAME_STANDIN, operatingSpParams[0].ParamValue)
      	{
      	    this.operatingSpParamsList = operatingSpParams;
      	}
 
        public IList<SPParam> GetAsParamList()
        {
            IList<SPParam> list = new List<SPParam>();
            foreach (var op in GetOperatingParams())
            {
                list.Add(op);
            }
            return list;
        }

    }
}
