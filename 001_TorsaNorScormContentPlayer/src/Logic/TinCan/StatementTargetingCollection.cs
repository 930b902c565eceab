/*
 * Holds statement targeting relationships keyed by the pair of targeting and targeted statement
 * ids. Every add, lookup and contains check builds its key through GetInternalKey, so a null or
 * empty id throws ArgumentNullException on all of these paths.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan {
	///<summary>
	/// Collection of StatementTargetingInfos. Is guaranteed to contain only unique StatementTargetingInfos (by their "KEY"), and provide lookups by key.
	/// In-memory, NOT thread safe.
	///</summary>
	public class StatementTargetingCollection : IEnumerable<StatementTargetingInfo> {

		/// <summary>
		/// Keys are lower-cased when built and the comparer also ignores case, so ids that differ
		/// only by case share one entry.
		/// </summary>
		private readonly IDictionary<string, StatementTargetingInfo> _relationships = new Dictionary<string, StatementTargetingInfo>(StringComparer.OrdinalIgnoreCase);

		private string GetInternalKey(string targetingStatementId, string targetedStatementId) {
			if (string.IsNullOrEmpty(targetingStatementId))
				throw new ArgumentNullException("targetingStatementId");
			if (string.IsNullOrEmpty(targetedStatementId))
				throw new ArgumentNullException("targetedStatementId");

			// Example: ids "A1" and "B2" give the key "a1|b2", the same key as ids "a1" and "b2".
			return (targetingStatementId + "|" + targetedStatementId).ToLowerInvariant();
		}

		private string GetInternalKey(StatementTargetingInfo info) {
			if (info == null)
				throw new ArgumentNullException("info");

			return GetInternalKey(info.TargetingStatementId, info.TargetedStatementId);
		}

		public int Count {
			get { return _relationships.Count; }
		}

		public void Add(StatementTargetingInfo info) {
			var key = GetInternalKey(info);

			if (_relationships.ContainsKey(key)) {
				throw new InvalidOperationException("Relationship already exists: " + info);
			}

			_relationships.Add(key, info);
		}

		/// <summary>
		/// Adds items in order; a duplicate throws partway through and leaves the earlier items
		/// added.
		/// </summary>
		public void AddAll(IEnumerable<StatementTargetingInfo> infos) {
			if (infos == null)
				throw new ArgumentNullException("infos");

			foreach (var info in infos) {
				Add(info);
			}
		}

		public bool Contains(string targetingStatementId, string targetedStatementId) {
			var key = GetInternalKey(targetingStatementId, targetedStatementId);
			return _relationships.ContainsKey(key);
		}


		public StatementTargetingInfo Get(string targetingStatementId, string targetedStatementId) {
			var key = GetInternalKey(targetingStatementId, targetedStatementId);
			// A missing pair throws InvalidOperationException naming both ids, rather than
			// returning null.
			if (!_relationships.ContainsKey(key))
				throw new InvalidOperationException("No such relationship: " + targetingStatementId + ", " + targetedStatementId);

			return _relationships[key];
		}


		public bool ContainsRelationship(StatementTargetingInfo info) {
			if (info == null)
				throw new ArgumentNullException("info");

			return Contains(info.TargetingStatementId, info.TargetedStatementId);
		}

		/// <summary>
		/// Returns true if an exact match of the passed in StatementTargetingInfo instance exists in this collection
		/// </summary>
		public bool ContainsExact(StatementTargetingInfo info) {
			if (info == null)
				throw new ArgumentNullException("info");

			// An entry with the same id pair may still differ in other fields, so the stored
			// instance is also compared with Equals; the existence check runs first so that Get
			// does not throw.
			return ContainsRelationship(info) && Get(info).Equals(info);
		}


		public StatementTargetingInfo Get(StatementTargetingInfo info) {
			if (info == null)
				throw new ArgumentNullException("info");

			return Get(info.TargetingStatementId, info.TargetedStatementId);
		}


		#region IEnumerable<StatementTargetingInfo> Members

		public IEnumerator<StatementTargetingInfo> GetEnumerator() {
			// Order follows the dictionary's values, which is not guaranteed to be insertion
			// order.
			return _relationships.Values.GetEnumerator();
		}

		#endregion IEnumerable<StatementTargetingInfo> Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

	}
}
