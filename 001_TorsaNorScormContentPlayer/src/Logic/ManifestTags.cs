/*
 * Holds, as compile-time string constants, the XML element and attribute names of the SCORM 2004
 * sequencing and navigation parts of a manifest, grouped by the element they belong to. Because
 * they are const, each value is copied into calling code when it is compiled, so a changed value
 * takes effect there only after a rebuild.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Element and attribute names of the SCORM 2004 sequencing (IMS Simple Sequencing, ADL sequencing)
    /// and navigation (ADL navigation) parts of a manifest.
    /// </summary>
    public static class ManifestTags
    {
        // Namespace prefixes and the ADL navigation namespace
        public const string XML_NAMESPACE_SIMPLE_SEQ = "imsss";
        public const string XML_NAMESPACE_ADLSEQ = "adlseq";
        public const string ADLNAV = "http://www.adlnet.org/xsd/adlnav_v1p3";

        // sequencing element
        public const string ID = "ID";
        public const string IDREF = "IDRef";

        // controlMode
        public const string CONTROLMODE = "controlMode";
        public const string CONTROLMODE_CHOICE = "choice";
        public const string CONTROLMODE_CHOICEEXIT = "choiceExit";
        public const string CONTROLMODE_FLOW = "flow";
        public const string CONTROLMODE_FORWARDONLY = "forwardOnly";
        public const string CONTROLMODE_USECURRENTATTEMPTOBJECTIVEINFO = "useCurrentAttemptObjectiveInfo";
        public const string CONTROLMODE_USECURRENTATTEMPTPROGRESSINFO = "useCurrentAttemptProgressInfo";

        // sequencingRules
        public const string SEQUENCINGRULES = "sequencingRules";
        public const string PRECONDITIONRULE = "preConditionRule";
        public const string POSTCONDITIONRULE = "postConditionRule";
        public const string EXITCONDITIONRULE = "exitConditionRule";

        // limitConditions
        public const string LIMITCONDITIONS = "limitConditions";
        public const string LIMITCONDITIONS_ATTEMPTLIMIT = "attemptLimit";
        public const string LIMITCONDITIONS_ATTEMPTABSOLUTEDURATIONLIMIT = "attemptAbsoluteDurationLimit";

        // rollupRules
        public const string ROLLUPRULES_ROLLUPRULE = "rollupRule";
        public const string ROLLUPRULES_ROLLUPOBJECTIVESATISIFED = "rollupObjectiveSatisfied";
        public const string ROLLUPRULES_ROLLUPPROGRESSCOMPLETION = "rollupProgressCompletion";
        public const string ROLLUPRULES_OBJECTIVEMEASUREWEIGHT = "objectiveMeasureWeight";

        // objectives
        public const string OBJECTIVES = "objectives";
        public const string PRIMARYOBJECTIVE = "primaryObjective";
        public const string OBJECTIVE = "objective";
        public const string ADLSEQ_MAPINFO = "mapInfo";
        public const string ADLSEQ_MAPINFO_TARGETOBJECTIVEID = "targetObjectiveID";

        // randomizationControls
        public const string RANDOMIZATIONCONTROLS = "randomizationControls";
        public const string RANDOMIZATIONCONTROLS_RANDMIZATIONTIMING = "randomizationTiming";
        public const string RANDOMIZATIONCONTROLS_SELECTCOUNT = "selectCount";
        public const string RANDOMIZATIONCONTROLS_SELECTIONTIMING = "selectionTiming";

        // deliveryControls
        public const string DELIVERYCONTROLS = "deliveryControls";
        public const string DELIVERYCONTROLS_TRACKED = "tracked";
        public const string DELIVERYCONTROLS_COMPLETIONSETBYCONTENT = "completionSetByContent";
        public const string DELIVERYCONTROLS_OBJECTIVESETBYCONTENT = "objectiveSetByContent";

        // adlseq:constrainedChoiceConsiderations and adlseq:rollupConsiderations
        public const string ADLSEQ_PREVENTACTIVATION = "preventActivation";
        public const string ADLSEQ_CONSTRAINCHOICE = "constrainChoice";
        public const string ADLSEQ_REQUIREDFORSATISFIED = "requiredForSatisfied";
        public const string ADLSEQ_REQUIREDFORNOTSATISFIED = "requiredForNotSatisfied";
        public const string ADLSEQ_REQUIREDFORCOMPLETED = "requiredForCompleted";
        public const string ADLSEQ_REQUIREDFORINCOMPLETE = "requiredForIncomplete";
        public const string ADLSEQ_MEASURESATISIFACTIONIFACTIVE = "measureSatisfactionIfActive";

        // adlnav:presentation
        public const string PRESENTATION = "presentation";
        public const string NAVIGATIONINTERFACE = "navigationInterface";
        public const string HIDELMSUI = "hideLMSUI";
        /// <summary>
        /// These seven are text values that a hideLMSUI element may contain, each naming one
        /// navigation control to hide, rather than element or attribute names.
        /// </summary>
        public const string HIDELMSUI_PREVIOUS = "previous";
        public const string HIDELMSUI_CONTINUE = "continue";
        public const string HIDELMSUI_EXIT = "exit";
        public const string HIDELMSUI_EXITALL = "exitAll";
        public const string HIDELMSUI_ABANDON = "abandon";
        public const string HIDELMSUI_ABANDONALL = "abandonAll";
        public const string HIDELMSUI_SUSPENDALL = "suspendAll";
    }
}
