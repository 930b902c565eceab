using System;
using System.Collections;
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V095.Implementation {
    public class V095_ControllerImplementation : ControllerImplementation {

        public V095_ControllerImplementation (ITCAPIStorage storage) : base(storage) {
        }

        /// <summary>
        /// Throws on the first violation, and leaves both lists unchanged.
        /// </summary>
        protected override void ValidateVoidingStatements(TCAPIContext ctx, ArrayList voidingStatements, ArrayList statementsToStore) {

            // First, validate that none of the incoming void statements target
            // statements that are both incoming.  This guarantees that we can
            // run the validation below off of the pre-existing statements
            Set <string> statementsTargetedForVoiding = new Set<string>();
            for (int i = 0; i < voidingStatements.Count; i++) {
                Statement tmpVoidingStatement = (Statement)voidingStatements[i];
                // Each Object is cast to StatementRef with no type check, so a voiding statement
                // whose Object is not a reference fails here with a cast exception.
                statementsTargetedForVoiding.Add(((StatementRef)tmpVoidingStatement.Object).Id);
            }
            for (int i = 0; i < statementsToStore.Count; i++) {
                Statement tmpIncomingStatement = (Statement)statementsToStore[i];
                // Targets present in the same batch are checked here rather than in storage, so
                // the storage checks below only cover records that must already exist.
                if (statementsTargetedForVoiding.Contains(tmpIncomingStatement.Id)) {
                    // Note: Detecting dependency cycles almost always
                    // involves creating a Graph, then performing a
                    // topological sort.  We're saving ourselves that extra
                    // work and code by leveraging the fact that we know the
                    // "unit of work" is 2 statements - a void statement and
                    // the statement it is voiding.
                    if (ADLVerbs.Voided.Equals(tmpIncomingStatement.Verb)) {
                        throw new InvalidArgumentException(
                            "Cannot issue void statement against existing void statement with ID: " + tmpIncomingStatement.Id);
                    } else {
                        // The second this happens, no biggy, simply remove it
                        // from the list to-be-verified
                        statementsTargetedForVoiding.Remove(tmpIncomingStatement.Id);
                    }
                }
            }

            // At this point the list statementsTargetedForVoiding only contains
            // ids of statements that need to either be verified as existing, or
            // verified as non-void statements
            string[] ids = ((string[]) statementsTargetedForVoiding.ToArray(typeof(string)));
            // This runs even when every target was dropped, so the store must accept an empty id
            // array.
            string[] existingIds = Storage.GetExistingStatementIds(ctx, ids);

            Set <string> existingStatements = new Set<string>(existingIds);

            // Comparing counts works only because ids holds no duplicates and the store returns
            // each existing id once; for example 3 targets with 2 found means at least one is
            // missing.
            if (existingStatements.Count < ids.Length) {
                // Do a complicated thing to produce a nice error message
                ArrayList missingStatements = new ArrayList();
                foreach (string id in ids) {
                    if (! existingStatements.Contains(id)) {
                        missingStatements.Add(id);
                    }
                }
                throw new NotFoundException(
                    "The following statements were to be voided, but could " +
                    "not be found: " + string.Join(", ", (string[]) missingStatements.ToArray(typeof(string))));
            } else {
                // Make sure once we fetch them, that they are not already
                // void statements
                Statement[] existingAffectedStatements = Storage.GetStatements(ctx, ids);
                foreach (Statement tmpS in existingAffectedStatements) {
                    if (ADLVerbs.Voided.Equals(tmpS.Verb)) {
                        throw new InvalidArgumentException(
                            "Cannot issue voiding statement against existing void statement with ID: " + tmpS.Id);
                    }
                }
            }

        }

    }
}
