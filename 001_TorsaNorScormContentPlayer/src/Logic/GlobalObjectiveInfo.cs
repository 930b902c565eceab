using System.Globalization;

namespace TorsaNor.ScormContentPlayer.Logic 
{
	/// <summary>
	/// A web-publisher-friendly représentation of <code>TorsaNor.ScormEngine.GlobalObjective</code>.
	/// </summary>
	public class GlobalObjectiveInfo 
	{
		private GlobalObjective globalObj;

		/// <summary>
		/// Creates a new <code>GlobalObjectiveInfo</code> instance.
		/// </summary>
		/// <param name="obj">Instance of <code>TorsaNor.ScormEngine.GlobalObjective</code> to use as data source</param>
		public GlobalObjectiveInfo(GlobalObjective obj) 
		{
			this.globalObj = obj;
		}

		/// <summary>
		/// Unique identifier for the global objective.
		/// </summary>
		public string Identifier 
		{
			get { return globalObj.Identifier; }
		}

		/// <summary>
		/// True if the objective was passd, otherwise, false.
		/// </summary>
		public bool IsPassed 
		{
			get 
			{
				// Passed requires progress to be known; when it is not, both IsPassed and IsFailed
				// are false.
				if (globalObj.ProgressStatus && globalObj.SatisfiedStatus)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// True if the objective failed, otherwise, false.
		/// </summary>
		public bool IsFailed 
		{
			get 
			{
				if (globalObj.ProgressStatus && !globalObj.SatisfiedStatus)
					return true;
				else
					return false;
			}
		}
				
		/// <summary>
		/// Score associated with the global objective, if any.
		/// </summary>
		public string Score 
		{
			get 
			{
				if (globalObj.MeasureStatus)
				{
					// Normalized measure becomes a percentage in invariant culture, so 0.85 gives
					// "85" whatever the server locale.
					return (globalObj.NormalizedMeasure * 100d).ToString(CultureInfo.InvariantCulture);
				}
				else
				{
					return "--";
				}
			}
		}
	}
}
