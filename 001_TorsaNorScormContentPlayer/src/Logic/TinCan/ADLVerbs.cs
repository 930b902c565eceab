/*
 * Builds the standard ADL verbs as shared Verb instances. Each verb's id is one of two URI
 * prefixes plus the verb word, and its English label is that same word. Most verbs use the expapi
 * prefix; abandoned, waived and satisfied use the w3id prefix.
 */
using TorsaNor.ScormContentPlayer;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public class ADLVerbs
    {
        /// <summary>
        /// Both prefixes must stay above the verb fields. Static initializers run in order, and a
        /// verb built before its prefix is set would get only the bare word as its id.
        /// </summary>
        public static string VERB_URI_PREFIX = "http://adlnet.gov/expapi/verbs/";
        public static string VERB_URI_PURL_PREFIX = "https://w3id.org/xapi/adl/verbs/";
        public static Verb Experienced = CreateADLVerb ("experienced");
        public static Verb Attended = CreateADLVerb ("attended");
        public static Verb Attempted = CreateADLVerb ("attempted");
        public static Verb Completed = CreateADLVerb ("completed");
        public static Verb Passed = CreateADLVerb ("passed");
        public static Verb Failed = CreateADLVerb ("failed");
        public static Verb Answered = CreateADLVerb ("answered");
        public static Verb Interacted = CreateADLVerb ("interacted");
        public static Verb Imported = CreateADLVerb ("imported");
        public static Verb Created = CreateADLVerb ("created");
        public static Verb Shared = CreateADLVerb ("shared");
        public static Verb Voided = CreateADLVerb ("voided");
        public static Verb Launched = CreateADLVerb ("launched");
        public static Verb Initialized = CreateADLVerb ("initialized");
        public static Verb Terminated = CreateADLVerb ("terminated");
        public static Verb Abandoned = CreateADLW3IdVerb ("abandoned");
        public static Verb Waived = CreateADLW3IdVerb ("waived");
        public static Verb Satisfied = CreateADLW3IdVerb ("satisfied");

        public static Verb CreateADLVerb (string name)
        {
            return new Verb (VERB_URI_PREFIX + name, new LangDictionary ("en", name));
        }
        /// <summary>
        /// Works like CreateADLVerb but uses the w3id prefix, so "waived" becomes the w3id prefix
        /// followed by "waived".
        /// </summary>
        public static Verb CreateADLW3IdVerb (string name)
        {
            return new Verb (VERB_URI_PURL_PREFIX + name, new LangDictionary ("en", name));
        }


    }
}
