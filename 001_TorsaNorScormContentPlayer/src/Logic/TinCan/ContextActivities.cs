using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan {
	
	/// <summary>
	/// An immutable class that allows access to TinCan activities.  The
	/// two supported specification versions (0.95 and 1.0) represent this data in two
	/// significantly different ways and ha be different versions of this class
	/// </summary>
	public abstract class ContextActivities {

		/// <summary>
		/// Returns a array representing just activities corresponding to the
		/// "parent" relationship.
		/// </summary>
		/// <returns> parent activities </returns>
		public abstract TinCanActivity[] GetParentActivities();

		/// <summary>
		/// Returns a array representing just activities corresponding to the
		/// "grouping" relationship.
		/// </summary>
		/// <returns> grouping activities </returns>
		public abstract TinCanActivity[] GetGroupingActivities();

		/// <summary>
		/// Returns a array representing just activities corresponding to the
		/// "other" relationship.
		/// </summary>
		/// <returns> other activities </returns>
		public abstract TinCanActivity[] GetOtherActivities();

		/// <summary>
		/// Implementations replace each held activity with the map entry that has the same Id.
		/// </summary>
		abstract public void SetActivities(IDictionary<string, TinCanActivity> activityMap);

		/// <summary>
		/// Merged in the order grouping, other, parent; how a repeated id resolves is left to
		/// MergeIntoDictionary.
		/// </summary>
		public virtual Dictionary<string, TinCanActivity> GetActivities() {
			Dictionary<string, TinCanActivity> dict = new Dictionary<string, TinCanActivity>();
			MergeActivitiesIntoDictionary(GetGroupingActivities(), dict);
			MergeActivitiesIntoDictionary(GetOtherActivities(), dict);
			MergeActivitiesIntoDictionary(GetParentActivities(), dict);

			return dict;
		}

		/// <summary>
		/// Null relation arrays are skipped, and the set drops repeated ids.
		/// </summary>
		public virtual Set<string> GetActivityIds() {
			Set<string> ids = new Set<string>();
			TinCanActivity[][] lists = { GetParentActivities(), GetGroupingActivities(), GetOtherActivities() };
			foreach(TinCanActivity[] list in lists) {
				if (list != null) {
					foreach (TinCanActivity act in list) {
						ids.Add(act.Id);
					}
				}
			}
			return ids;
		}

		/// <summary>
		/// Compares parent, grouping and other as ordered arrays, so the same activities in a
		/// different order are unequal.
		/// </summary>
		public override bool Equals(object obj) {
			ContextActivities other = obj as ContextActivities;
			if(other == null) {
				return false;
			}

			return ActivityArraysEqual(GetParentActivities(), other.GetParentActivities()) &&
				   ActivityArraysEqual(GetGroupingActivities(), other.GetGroupingActivities()) &&
				   ActivityArraysEqual(GetOtherActivities(), other.GetOtherActivities());
		}

		public override int GetHashCode() {
			// Folds activities in parent, grouping, other order, matching Equals.
			int code = CommonFunctions.GenerateHashCode();
			foreach(TinCanActivity act in GetParentActivities() ?? new TinCanActivity[0]) {
				code = CommonFunctions.AddToHashCode(code, act);
			}
			foreach (TinCanActivity act in GetGroupingActivities() ?? new TinCanActivity[0]) {
				code = CommonFunctions.AddToHashCode(code, act);
			}
			foreach (TinCanActivity act in GetOtherActivities() ?? new TinCanActivity[0]) {
				code = CommonFunctions.AddToHashCode(code, act);
			}
			return code;
		}

		/// <summary>
		/// Null and empty arrays add nothing.
		/// </summary>
		protected void MergeActivitiesIntoDictionary(TinCanActivity[] acts, Dictionary<string, TinCanActivity> dict) {
			if(acts != null && acts.Length > 0) {
				foreach (TinCanActivity act in acts) {
					act.MergeIntoDictionary(dict);
				}
			}
		}

		/// <summary>
		/// Null equals only null, so a null array and an empty array are unequal. Elements of
		/// array1 must be non-null.
		/// </summary>
		protected bool ActivityArraysEqual(TinCanActivity[] array1, TinCanActivity[] array2) {
			if (array1 == null && array2 == null) {
				return true;
			}
			if (array1 == null || array2 == null) {
				return false;
			}
			if (array1.Length != array2.Length) {
				return false;
			}
			for(int i=0; i < array1.Length; i++) {
				if (!array1[i].Equals(array2[i])) {
					return false;
				}
			}
			return true;
		}

	}
}
