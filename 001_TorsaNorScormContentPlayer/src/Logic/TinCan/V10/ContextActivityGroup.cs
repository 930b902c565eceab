/*
 * Holds the ordered list of 1.0 activities for one context relationship. The constructors and
 * AddActivity skip null arguments, while the Value setter replaces the list as given. Validate
 * rejects null entries and then validates each activity. Equals and GetHashCode compare position
 * by position, so the same activities in a different order form a different group.
 */
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10
{
    /// <summary>
    /// The activities of one 1.0 context relationship (parent, grouping, category, other). In
    /// JSON it is an array, and a single activity object is read as an array of one.
    /// </summary>
    public class ContextActivityGroup : IValidatable
    {
        /// <summary>
        /// Insertion order is kept. Duplicates can appear unless added with onlyIfAbsent.
        /// </summary>
        private readonly List<TinCanActivity> activities = new List<TinCanActivity>();

        public ContextActivityGroup() { }

        /// <summary>
        /// A null activity gives an empty group.
        /// </summary>
        public ContextActivityGroup(TinCanActivity activity)
        {
            if (activity != null)
            {
                activities.Add(activity);
            }
        }

        /// <summary>
        /// Adds every non-null entry without checking for duplicates, so repeated ids are all kept.
        /// </summary>
        public ContextActivityGroup(TinCanActivity[] activities)
        {
            if (activities != null)
            {
                foreach (var activity in activities)
                {
                    AddActivity(activity, false);
                }
            }
        }

        public TinCanActivity[] Value
        {
            // Returns a new array each time, so changing it does not change the group.
            get { return activities.ToArray(); }
            set
            {
                activities.Clear();
                if (value != null)
                {
                    // Unlike the constructors, this keeps null entries, which Validate later
                    // rejects.
                    activities.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Appends the activity; with onlyIfAbsent, an activity whose id is already in the group
        /// is not added again.
        /// </summary>
        public void AddActivity(TinCanActivity activity, bool onlyIfAbsent)
        {
            if (activity == null)
            {
                return;
            }
            if (onlyIfAbsent)
            {
                // A linear scan comparing ids with ==, so two activities with null ids count as
                // the same.
                foreach (var existing in activities)
                {
                    if (existing != null && existing.Id == activity.Id)
                    {
                        return;
                    }
                }
            }
            activities.Add(activity);
        }

        public void Validate()
        {
            foreach (var activity in activities)
            {
                if (activity == null)
                {
                    throw new Util.Exceptions.ValidationException("Context activities may not contain null");
                }
                activity.Validate();
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as ContextActivityGroup;
            if (other == null || other.activities.Count != activities.Count)
            {
                return false;
            }
            for (var i = 0; i < activities.Count; i++)
            {
                // Uses each activity's own Equals. For example, groups [a, b] and [b, a] differ
                // because the comparison is by position.
                if (!Equals(activities[i], other.activities[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            // The hash depends on order. An empty group hashes to 17, and one activity with hash h
            // gives 17 × 31 + h = 527 + h.
            var hash = 17;
            foreach (var activity in activities)
            {
                hash = hash * 31 + (activity == null ? 0 : activity.GetHashCode());
            }
            return hash;
        }
    }
}
