/*
 * Checks a batch of voiding statements before storage, under the rule that no statement may void
 * one that is itself a voiding statement. Targets found in the same batch are checked there and
 * dropped from the lookup. The rest are fetched from storage by Id and checked the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10.Implementation {
	public class V10_ControllerImplementation : Logic.TinCan.Implementation.ControllerImplementation {
		
		public V10_ControllerImplementation(ITCAPIStorage storage) : base(storage) {}

		protected override void ValidateVoidingStatements(TCAPIContext ctx, ArrayList voidingStatements, ArrayList statementsToStore) {
			Set<String> idsToLookup = new Set<string>();
			for (int i = 0; i < voidingStatements.Count; i++) {
				// Each voiding statement's object is cast to StatementRef, so it must be a
				// statement reference.
				Statement toVoid = (Statement)voidingStatements[i];
				idsToLookup.Add(((StatementRef)toVoid.Object).Id);
			}

			for (int i = 0; i < statementsToStore.Count; i++) {
				Statement s = (Statement)statementsToStore[i];
				if (idsToLookup.Contains(s.Id)) {
					// A voiding statement in the same batch cannot itself be voided
					if (ADLVerbs.Voided.Equals(s.Verb)) {
						throw new Util.Exceptions.InvalidArgumentException("Cannot issue void statement against existing void statement with ID: " + s.Id);
					}
					// Removing batch matches means storage is queried only for Ids not being
					// stored now. For example, voiding A and B with A in this batch queries just
					// B.
					idsToLookup.Remove(s.Id);
				}
			}

			Statement[] foundStmts = this.Storage.GetStatements(ctx, (string[])idsToLookup.ToArray(typeof(string)));

			foreach (Statement found in foundStmts) {
				if (ADLVerbs.Voided.Equals(found.Verb)) {
					throw new Util.Exceptions.InvalidArgumentException("Cannot issue voiding statement against existing void statement with ID: " + found.Id);
				}
			}
		}

	}
}
