/*
 * Holds the 1.0 form of context activities, where parent, grouping, category and other are each a
 * group holding an activity array. The three base accessors read the matching group. Category is
 * unknown to the base class, so GetActivities, GetActivityIds, Equals and Validate add it in their
 * overrides. SetActivities rebuilds each group from activities looked up by Id in a supplied map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10 {
	public class V10_ContextActivities : ContextActivities, IValidatable {

		public ContextActivityGroup Parent { get; set; }

		public ContextActivityGroup Grouping { get; set; }

		public ContextActivityGroup Category { get; set; }

		public ContextActivityGroup Other { get; set; }

		public override TinCanActivity[] GetParentActivities() {
			if (Parent != null) {
				return Parent.Value;
			}
			return null;
		}

		public override TinCanActivity[] GetGroupingActivities() {
			if (Grouping != null) {
				return Grouping.Value;
			}
			return null;
		}

		public TinCanActivity[] GetCategoryActivities() {
			if(Category != null) {
				return Category.Value;
			}
			return null;
		}

		public override TinCanActivity[] GetOtherActivities() {
			if (Other != null) {
				return Other.Value;
			}
			return null;
		}

		public override void SetActivities(IDictionary<string, TinCanActivity> activityMap) {
			Parent = UpdateActivityGroup(Parent, activityMap);
			Grouping = UpdateActivityGroup(Grouping, activityMap);
			Category = UpdateActivityGroup(Category, activityMap);
			Other = UpdateActivityGroup(Other, activityMap);
		}

		/// <summary>
		/// Category activities are merged last, after the base class merges grouping, other and
		/// parent.
		/// </summary>
		public override Dictionary<string, TinCanActivity> GetActivities() {
			Dictionary<string, TinCanActivity> dict = base.GetActivities();

			MergeActivitiesIntoDictionary(GetCategoryActivities(), dict);

			return dict;

		}

		public override Set<string> GetActivityIds() {
			Set<string> set = base.GetActivityIds();

			if(Category != null && Category.Value != null) {
				foreach(TinCanActivity act in  Category.Value) {
					set.Add(act.Id);
				}
			}
			return set;
		}

		public override bool Equals(object obj) {
			V10_ContextActivities other = obj as V10_ContextActivities;
			if (other == null) {
				return false;
			}

			// The base check compares parent, grouping and other. Category arrays are then
			// compared in order, element by element, with null matching only null.
			return base.Equals(obj) && ActivityArraysEqual(GetCategoryActivities(), other.GetCategoryActivities());
		}

		public override int GetHashCode() {
			return CommonFunctions.GenerateHashCode(Parent, Grouping, Other);
		}
		
		public void Validate() {
			object[] objs = new object[] { Parent, Grouping, Category, Other };
			foreach (var obj in objs) {
				if (obj != null && obj is IValidatable) {
					((IValidatable)obj).Validate();
				}
			}
		}

		/// <summary>
		/// Returns null for a missing group or one with a null array. Otherwise it builds a new
		/// group of the same length, taking each entry from the map by its Id, which the map must
		/// hold.
		/// </summary>
		private ContextActivityGroup UpdateActivityGroup(ContextActivityGroup original, IDictionary<string, TinCanActivity> activityMap) {
			if (original == null || original.Value == null) {
				return null;
			}

			TinCanActivity[] originalArray = original.Value;
			TinCanActivity[] newArray = new TinCanActivity[originalArray.Length];
			for(int i=0; i < originalArray.Length; i++) {
				newArray[i] = activityMap[originalArray[i].Id];
			}
			return new ContextActivityGroup(newArray);
			
		}
	}
}
