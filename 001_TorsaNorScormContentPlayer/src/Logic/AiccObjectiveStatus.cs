/*
 * Builds objective status records from AICC key/value data. Every key starting with "j_", in any
 * case, is split at its dots into a field name and an objective index, and values that share an
 * index are merged into one AiccObjectiveStatus.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
	using System;
	using System.Collections;

	[Serializable]
	public class AiccObjectiveStatus
	{
		public static ArrayList ParseAiccObjectiveStatus(SortedList aiccData)
		{
			ArrayList toReturn = new ArrayList();
			foreach (string key in aiccData.Keys) 
			{
				if (key.ToLowerInvariant().StartsWith("j_")) 
				{
					AddObjStatusInfoToArray(toReturn, key, (string)aiccData[key]);
				}
			}
			return toReturn;
		}
        
		private static void AddObjStatusInfoToArray(ArrayList objectives, string key, string value)
		{
			// Keys with no dot after the first character are ignored. The index is compared as a
			// raw string, so "1" and "01" give separate records, and records keep the order in
			// which their index is first met.
			if(key.IndexOf(".") > 0) 
			{
				string[] parts = key.Split('.');
				string identifier = parts[0].ToLowerInvariant();
				string index = parts[1];
				AiccObjectiveStatus stat = null;
				foreach(AiccObjectiveStatus s in objectives) 
				{
					if (s.Index == index) 
					{
						stat = s;
						break;
					}
				}
				if (stat == null) 
				{
					stat = new AiccObjectiveStatus();
					stat.Index = index;
					objectives.Add(stat);
				}
				// Any other field name still creates the record but sets nothing on it.
				switch (identifier) 
				{
					case "j_id":
						stat.Id = value;
						break;
					// Only the part before the first ';' is used, and its comma-separated parts
					// give score, maximum and minimum in that order: "80,100,0;x" sets 80, 100 and
					// 0, while a lone "80" leaves max and min empty.
					case "j_score":
						if (value.Contains(";"))
						{
							string[] scoreArray = value.Split(';');
							value = scoreArray[0];
						}
						string[] scoreVals = value.Split(',');
						stat.Score = scoreVals[0];
						stat.ScoreMax = scoreVals.Length > 1 ? scoreVals[1] : string.Empty;
						stat.ScoreMin = scoreVals.Length > 2 ? scoreVals[2] : string.Empty;
						break;
					case "j_status":
						stat.Status = value;
						break;
				}
			}
		}
		
		private string index;
		private string id;
		private string score;
		private string scoreMin;
		private string scoreMax;
		private string status;

		public string Index
		{
			get { return index; }
			set { index = value; }
		}
		public string Id
		{
			get { return id; }
			set { id = value; }
		}
		public string Score
		{
			get { return score; }
			set { score = value; }
		}
		public string ScoreMin
		{
			get { return scoreMin; }
			set { scoreMin = value; }
		}
		public string ScoreMax
		{
			get { return scoreMax; }
			set { scoreMax = value; }
		}
		public string Status
		{
			get { return status; }
			set { status = value; }
		}
	}
}
