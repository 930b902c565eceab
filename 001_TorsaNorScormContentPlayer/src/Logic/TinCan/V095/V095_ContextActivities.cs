/*
 * Holds the 0.95 form of context activities, where parent, grouping and other are each at most one
 * activity. It adapts them to the array-based base class by wrapping each in a one-element array,
 * or returning null when unset. UpConvert builds the 1.0 form from the same activities.
 * SetActivities replaces each activity with the map entry that has the same Id.
 */
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V095 {
	public class V095_ContextActivities : ContextActivities, IValidatable {
		private TinCanActivity parent;
		private TinCanActivity grouping;
		private TinCanActivity other;

		public TinCanActivity Parent {
			get { return parent; }
			set { parent = value; }
		}

		public TinCanActivity Grouping {
			get { return grouping; }
			set { grouping = value; }
		}

		public TinCanActivity Other {
			get { return other; }
			set { other = value; }
		}

		public override TinCanActivity[] GetParentActivities() {
			return WrapActivity(Parent);
		}

		public override TinCanActivity[] GetGroupingActivities() {
			return WrapActivity(Grouping);
		}

		public override TinCanActivity[] GetOtherActivities() {
			return WrapActivity(Other);
		}

		/// <summary>
		/// Returns null rather than an empty array for a missing activity. The base class's Equals,
		/// GetHashCode, GetActivities and GetActivityIds all accept null.
		/// </summary>
		protected TinCanActivity[] WrapActivity(TinCanActivity act) {
			if (act != null) {
				return new TinCanActivity[] { act };
			}
			return null;
		}

		/// <summary>
		/// Unset slots stay unset in the result, so a missing activity never becomes an empty
		/// group.
		/// </summary>
		public ContextActivities UpConvert() {
			V10.V10_ContextActivities ca = new V10.V10_ContextActivities();
			if (Parent != null) {
				ca.Parent = new V10.ContextActivityGroup(Parent);
			}
			if (Grouping != null) {
				ca.Grouping = new V10.ContextActivityGroup(Grouping);
			}
			if (Other != null) {
				ca.Other = new V10.ContextActivityGroup(Other);
			}
			return ca;
		}

		public override void SetActivities(IDictionary<string, TinCanActivity> activityMap) {
			Parent = GetUpdatedActivityFromMap(Parent, activityMap);
			Grouping = GetUpdatedActivityFromMap(Grouping, activityMap);
			Other = GetUpdatedActivityFromMap(Other, activityMap);
		}

		/// <summary>
		/// A null slot stays null without a lookup. Otherwise the map must hold this activity's Id,
		/// since the indexer is used directly.
		/// </summary>
		private TinCanActivity GetUpdatedActivityFromMap(TinCanActivity original, IDictionary<string, TinCanActivity> activityMap) {
			if (original == null) {
				return null;
			}

			string id = original.Id;
			return activityMap[id];
		}

		public override int GetHashCode() {
			return CommonFunctions.GenerateHashCode(parent, grouping, other);
		}

		/// <summary>
		/// Validates only the slots that are set and implement IValidatable.
		/// </summary>
		public void Validate() {
			object[] objs = new object[] { Parent, Grouping, Other };
			foreach (var obj in objs) {
				if (obj != null && obj is IValidatable) {
					((IValidatable)obj).Validate();
				}
			}
		}

	}
}
