/*
 * Gives the cmi5 statement types one place to get their verbs: each field refers to the ADLVerbs
 * member of the same name. Satisfied.IsSatisfiedStatementForLearningObject matches statements
 * against these fields, and each statement type sets its verb from them.
 */
using TorsaNor.ScormContentPlayer.Logic.TinCan;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    public class Verbs
    {
        public static Verb Launched = ADLVerbs.Launched;
        public static Verb Initialized = ADLVerbs.Initialized;
        public static Verb Completed = ADLVerbs.Completed;
        public static Verb Passed = ADLVerbs.Passed;
        public static Verb Failed = ADLVerbs.Failed;
        public static Verb Abandoned = ADLVerbs.Abandoned;
        public static Verb Waived = ADLVerbs.Waived;
        public static Verb Terminated = ADLVerbs.Terminated;
        public static Verb Satisfied = ADLVerbs.Satisfied;
    }
}
