/*
 * Holds the sequencing and presentation settings of one manifest item, built by parsing a
 * sequencing element and an optional presentation element. The main constructor first resets every
 * setting to its default. It then optionally copies a template found by Identifierref in the
 * collection it is given. After that it walks the child sections in a fixed order, and only
 * sections that are present reset and override their own settings. Parse problems caught here do
 * not stop parsing: the affected value keeps its default and a message goes to AddParserWarning.
 * The origin argument decides which extra consistency checks run at the end. The result can be
 * written back as a JavaScript constructor call or as manifest XML, and cloned through the same
 * property copier that the template path uses.
 */
using System;
using System.Collections;
using System.Xml;
using System.Text;
using System.Globalization;
using System.Xml.Serialization;

using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
	/// <summary>
	/// Instances are built once by the parsing constructor and afterwards read or adjusted through
	/// the public properties and the Add helpers near the end of the class.
	/// </summary>
	[Serializable]
    public class SequencingData :
        ScormContentPlayerObject
	{
        #region Private Instance Member Variables
        /// <summary>
        /// Value of the sequencing element's ID attribute, or an empty string when the attribute is
        /// absent; ToXmlElement writes it back as an attribute even when empty.
        /// </summary>
        private string identifier;
        /// <summary>
        /// Key used to look up a template in the referencable collection; a non-empty value
        /// triggers the template copy before any local section is parsed.
        /// </summary>
        private string identifierref;

        /// <summary>
        /// Set and read only through ScormObjectId; none of the parsing, copying or output methods
        /// in this class touch it.
        /// </summary>
        private string scormObjectId;

        /// <summary>
        /// Control-mode flags. InitializeSequencingControlModes sets them, in declaration order, to
        /// true, true, false, false, true, true, and the leaf-node checks compare parsed values
        /// against those defaults.
        /// </summary>
        private bool controlChoice;
        private bool controlChoiceExit;
        private bool controlFlow;
        private bool controlForwardOnly;
        private bool useCurrentAttemptObjectiveInformation;
        private bool useCurrentAttemptProgressInformation;

        /// <summary>
        /// Constrained-choice flags, both false by default, parsed from
        /// constrainedChoiceConsiderations and written back under an element of that name.
        /// </summary>
        private bool constrainChoice;
        private bool preventActivation;

        /// <summary>
        /// Rule arrays are never null after construction: defaults are empty arrays, and parsing
        /// replaces each array wholesale from a temporary list rather than growing it.
        /// </summary>
        private SequencingRule[] preConditionSequencingRules;
        private SequencingRule[] postConditionSequencingRules;
        private SequencingRule[] exitSequencingRules;

        /// <summary>
        /// Each control flag records whether its attribute was present. The limit stays 0 and the
        /// duration an empty string when the attribute is absent, and ToXmlElement emits a limit
        /// only when its control flag is set.
        /// </summary>
        private bool limitConditionAttemptControl;
        private PositiveInteger limitConditionAttemptLimit;
        private bool limitConditionAttemptAbsoluteDurationControl;
        private string limitConditionAttemptAbsoluteDurationLimit;

        /// <summary>
        /// Empty by default and replaced only when a rollupRules element is present; on a leaf node
        /// any entry here draws a warning.
        /// </summary>
        private SequencingRollupRule[] rollupRules;

        private bool rollupObjectiveSatisfied;
        /// <summary>
        /// Defaults to 1.0; parsed from invariant-format text and written back with
        /// InvariantCulture, so the value round-trips regardless of server culture.
        /// </summary>
        private double rollupObjectiveMeasureWeight;
        private bool rollupProgressCompletion;

        private bool measureSatisfactionIfActive;
        /// <summary>
        /// All four default to ALWAYS and are built from the text of the matching
        /// rollupConsiderations attributes.
        /// </summary>
        private RequiredFor requiredForSatisfied;
        private RequiredFor requiredForNotSatisfied;
        private RequiredFor requiredForCompleted;
        private RequiredFor requiredForIncomplete;

        /// <summary>
        /// The primary objective may stay null when no objectives section is parsed; the objectives
        /// array holds only the non-primary objectives that have a non-empty ID.
        /// </summary>
        private SequencingObjective primaryObjective;
        private SequencingObjective[] objectives;

        /// <summary>
        /// Selection timing defaults to NEVER and the count to 0. SelectionCountStatus records
        /// whether selectCount was present, and that flag decides whether ToXmlElement writes the
        /// count.
        /// </summary>
        private Timing selectionTiming;
        private bool selectionCountStatus;
        private PositiveInteger selectionCount;

        /// <summary>
        /// Randomization settings come from the same randomizationControls element as selection, so
        /// both groups are reset together whenever that element is present.
        /// </summary>
        private Timing randomizationTiming;
        private bool randomizeChildren;

        /// <summary>
        /// Delivery controls: tracked defaults to true and the two content flags to false; on a
        /// cluster node, a change to either content flag is reported.
        /// </summary>
        private bool tracked;
        private bool completionSetByContent;
        private bool objectiveSetByContent;

        /// <summary>
        /// Hide flags, all false by default, are set only from hideLMSUI entries of the
        /// presentation element and written back by PresentationToXmlElement.
        /// </summary>
        private bool hidePrevious;
        private bool hideContinue;
        private bool hideExit;
        private bool hideAbandon;

        private bool hideExitAll;
        private bool hideAbandonAll;
        private bool hideSuspendAll;

        /// <summary>
        /// Raw objectives elements, assigned only when this object is parsed with
        /// SEQUENCING_COLLECTION origin. An item that references this object by Identifierref
        /// reparses these elements under its own origin instead of relying only on the copied
        /// objectives.
        /// </summary>
        internal XmlElement ObjectivesElement;
        internal XmlElement AdlSeqObjectivesElement;
        #endregion

        /// <summary>
        /// Produces an all-defaults instance; Clone and the leaf and cluster checks use it as a
        /// blank target or as the baseline to compare against.
        /// </summary>
        public SequencingData()
            : base()
        {
            InitializePropertiesToDefaultValues();
        }

        /// <summary>
        /// Parses with no template collection and UNSPECIFIED origin. No leaf or cluster checks
        /// run, and a non-empty Identifierref only produces the cross-reference warning.
        /// </summary>
        public SequencingData(XmlElement elSequencing, XmlElement elPresentation)
            : this(elSequencing, elPresentation, null, SequencingDataOrigin.UNSPECIFIED)
        { }

        /// <summary>
        /// Either element may be null; with no sequencing element, only the defaults and any
        /// presentation flags apply. Sections are handled in a fixed order: template copy, control
        /// mode, limits, rollup, objectives, sequencing rules, randomization, delivery, constrained
        /// choice, rollup considerations, presentation, origin checks. Objectives must precede
        /// sequencing rules because rule conditions are checked against the parsed objectives, and
        /// the origin checks must come last because they inspect every parsed value.
        /// </summary>
        public SequencingData(XmlElement elSequencing, XmlElement elPresentation, SortedList referencableSequencingData, SequencingDataOrigin origin)
		{
            // A section element stays null when its child is missing, and the matching block below
            // is then skipped, so that section keeps its defaults or the values copied from a
            // template.
            XmlElement controlModeElement = null;
            XmlElement sequencingRulesElement = null;
            XmlElement limitConditionsElement = null;
            XmlElement rollupRulesElement = null;
            XmlElement objectivesElement = null;
            XmlElement adlSeqObjectivesElement = null;
            XmlElement randomizationControlsElement = null;
            XmlElement deliveryControlsElement = null;
            XmlElement constrainedChoiceConsiderationsElement = null;
            XmlElement rollupConsiderationsElement = null;
            string id = "";
            string idRef = "";

            // With no sequencing element, id and idRef stay empty, so no template lookup happens
            // and every section block below is skipped.
            if (elSequencing != null)
            {
                controlModeElement = XmlFunctions.GetImmediateChildByName(elSequencing, ManifestTags.CONTROLMODE, true);
                sequencingRulesElement = XmlFunctions.GetImmediateChildByName(elSequencing, ManifestTags.SEQUENCINGRULES, true);
                limitConditionsElement = XmlFunctions.GetImmediateChildByName(elSequencing, ManifestTags.LIMITCONDITIONS, true);
                rollupRulesElement = XmlFunctions.GetImmediateChildByName(elSequencing, "rollupRules", true);
                // Objectives are looked up once per namespace: the simple sequencing element
                // supplies the objective definitions, and the ADL element supplies mapInfo entries
                // that are merged into those objectives later.
                objectivesElement = XmlFunctions.GetImmediateChildByName(
                    elSequencing, ManifestTags.OBJECTIVES, ManifestTags.XML_NAMESPACE_SIMPLE_SEQ, true);
                adlSeqObjectivesElement = XmlFunctions.GetImmediateChildByName(
                    elSequencing, ManifestTags.OBJECTIVES, ManifestTags.XML_NAMESPACE_ADLSEQ, true);
                // Only when neither namespaced lookup finds anything is a lookup by name alone
                // tried; its result is treated as the simple sequencing objectives.
                if (objectivesElement == null && adlSeqObjectivesElement == null)
                {
                    objectivesElement = XmlFunctions.GetImmediateChildByName(elSequencing, ManifestTags.OBJECTIVES, true);
                }
                randomizationControlsElement = XmlFunctions.GetImmediateChildByName(elSequencing, ManifestTags.RANDOMIZATIONCONTROLS, true);
                deliveryControlsElement = XmlFunctions.GetImmediateChildByName(elSequencing, ManifestTags.DELIVERYCONTROLS, true);
                constrainedChoiceConsiderationsElement = XmlFunctions.GetImmediateChildByName(elSequencing, "constrainedChoiceConsiderations", true);
                rollupConsiderationsElement = XmlFunctions.GetImmediateChildByName(elSequencing, "rollupConsiderations", true);

                // Collection entries keep their raw objectives elements so that items referencing
                // them can reparse those elements under their own origin rules.
                if (origin == SequencingDataOrigin.SEQUENCING_COLLECTION)
                {
                    ObjectivesElement = objectivesElement;
                    AdlSeqObjectivesElement = adlSeqObjectivesElement;
                }

                // Attributes are read only when present, so an absent attribute leaves the empty
                // string assigned above.
                if (elSequencing.HasAttribute(ManifestTags.ID))
                {
                    id = XmlFunctions.GetIdentifierStringAttribute(elSequencing, ManifestTags.ID);
                }
                if (elSequencing.HasAttribute(ManifestTags.IDREF))
                {
                    idRef = XmlFunctions.GetIdentifierStringAttribute(elSequencing, ManifestTags.IDREF);
                }
            }

            // Defaults must be applied before the identifiers are stored, because
            // InitializePropertiesToDefaultValues clears both of them.
            InitializePropertiesToDefaultValues();
            Identifier = id;
            Identifierref = idRef;

            SequencingData templateSequencingData = null;

			// Template resolution: a non-empty Identifierref with a collection copies the matching
			// entry. A missing entry or one that is not SequencingData records one warning, no
			// collection records another, and parsing then goes on from defaults.
			if (Identifierref != null && Identifierref.Length > 0)
			{
				if (referencableSequencingData != null)
				{
					if (referencableSequencingData[Identifierref] != null && referencableSequencingData[Identifierref] is SequencingData)
					{
						templateSequencingData = referencableSequencingData[Identifierref] as SequencingData;
						// Resets this object to defaults again and copies the template's settings,
						// cloning its rule and objective arrays. Each section below therefore
						// starts from the template's values, unless its element is present here;
						// in that case the section's Initialize call drops the template values for
						// that section first.
						InitializePropertiesFromObject(templateSequencingData);
                        // The template is passed to the inherited Rollup, the same call made below
                        // for every parsed rule and objective.
                        Rollup(templateSequencingData);
                    }
					else
					{
						// Reached when the key is unknown or maps to another type; the referenced
						// identifier is passed as the message argument.
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingCollectionNotParsedError),
							Identifierref));
					}
				}
				else
				{
					// Reached when an Identifierref is present but no collection was passed, as in
					// the two-argument constructor.
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingDataCollectionCrossReferenceError)));
				}
			}

            // Start control Mode
			if (controlModeElement != null)
			{
                // A present controlMode resets all six flags first, so an attribute omitted here
                // reverts to its default even if the template set it. For example, a template with
                // flow true plus a local controlMode without flow ends with ControlFlow false.
                InitializeSequencingControlModes();

                // Each attribute is parsed in its own try block, so one bad value costs only that
                // attribute: the property keeps its default, a warning is recorded, and the
                // remaining attributes are still read.
                if (controlModeElement.HasAttribute(ManifestTags.CONTROLMODE_CHOICE))
                {
                   try
                    { ControlChoice = XmlFunctions.GetBooleanAttribute(controlModeElement, ManifestTags.CONTROLMODE_CHOICE); }
                    catch (ScormContentPlayerApplicationException)
                    { this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingAttributeInvalidError), "Control Choice attribute.")); }
                }

                if (controlModeElement.HasAttribute(ManifestTags.CONTROLMODE_CHOICEEXIT))
                {
                    try
                    { ControlChoiceExit = XmlFunctions.GetBooleanAttribute(controlModeElement, ManifestTags.CONTROLMODE_CHOICEEXIT); }
                    catch (ScormContentPlayerApplicationException)
                    { this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingAttributeInvalidError), "Control Choice Exit attribute.")); }
                }

                if (controlModeElement.HasAttribute(ManifestTags.CONTROLMODE_FLOW))
                {
                    try
                    { ControlFlow = XmlFunctions.GetBooleanAttribute(controlModeElement, ManifestTags.CONTROLMODE_FLOW); }
                    catch (ScormContentPlayerApplicationException)
                    { this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingAttributeInvalidError), "Flow attribute")); }
                }

                // The forward-only failure uses its own error code and passes no attribute name,
                // unlike the neighbouring attributes.
                if (controlModeElement.HasAttribute(ManifestTags.CONTROLMODE_FORWARDONLY))
                {
                    try
                    { ControlForwardOnly = XmlFunctions.GetBooleanAttribute(controlModeElement, ManifestTags.CONTROLMODE_FORWARDONLY); }
                    catch (ScormContentPlayerApplicationException)
                    { this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingAttributeInvalidForwardOnlyError))); }
                }
                if (controlModeElement.HasAttribute(ManifestTags.CONTROLMODE_USECURRENTATTEMPTOBJECTIVEINFO))
                {
                    try
                    { UseCurrentAttemptObjectiveInformation = XmlFunctions.GetBooleanAttribute(controlModeElement, ManifestTags.CONTROLMODE_USECURRENTATTEMPTOBJECTIVEINFO); }
                    catch (ScormContentPlayerApplicationException)
                    { this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingAttributeInvalidNoAError), "Use Current Attempt Objective Info attribute")); }
                }
                if (controlModeElement.HasAttribute(ManifestTags.CONTROLMODE_USECURRENTATTEMPTPROGRESSINFO))
                {
                    try
                    { UseCurrentAttemptProgressInformation = XmlFunctions.GetBooleanAttribute(controlModeElement, ManifestTags.CONTROLMODE_USECURRENTATTEMPTPROGRESSINFO); }
                    catch (ScormContentPlayerApplicationException)
                    { this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingAttributeInvalidNoAError), "the Use Current Attempt Progress Info attribute")); }
                }
            }
            // End control Mode

            // Start limit confitions
            if (limitConditionsElement != null)
            {
                // When this element is present, limit conditions copied from a template are
                // discarded before the attributes are read.
                InitializeLimitConditions();

                if (limitConditionsElement.HasAttribute(ManifestTags.LIMITCONDITIONS_ATTEMPTLIMIT))
                {
                    // The control flag is set before parsing, so an attemptLimit that fails to
                    // parse still leaves control on, with the limit at its default 0.
                    LimitConditionAttemptControl = true;
                    try
                    { LimitConditionAttemptLimit = new PositiveInteger(XmlFunctions.GetIntAttribute(limitConditionsElement, ManifestTags.LIMITCONDITIONS_ATTEMPTLIMIT)); }
                    catch (ManifestFormatException se)
                    { this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                                 "Limit Condition Attempt", se.Message)); }
                }

                if (limitConditionsElement.HasAttribute(ManifestTags.LIMITCONDITIONS_ATTEMPTABSOLUTEDURATIONLIMIT))
                {
                    // The duration is kept as raw text. Constructing a ScormTimeSpan only
                    // validates it, and the constructed value is discarded.
                    LimitConditionAttemptAbsoluteDurationControl = true;
                    LimitConditionAttemptAbsoluteDurationLimit = limitConditionsElement.GetAttribute(ManifestTags.LIMITCONDITIONS_ATTEMPTABSOLUTEDURATIONLIMIT);
                    try
                    { new ScormTimeSpan(LimitConditionAttemptAbsoluteDurationLimit); }
                    catch (ManifestFormatException)
                    { this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.AttemptAbsoluteDurationLimitInvalidTimespanError))); }
                    // This warning is added whenever the attribute is present, valid or not, so an
                    // invalid duration yields two warnings.
                    this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.AttemptAbsoluteDurationLimitUnsupportedError)));
                }
            }
            // End limit confitions

            // Start rollup concitions
            if (rollupRulesElement != null)
			{
                // Both the rollup controls and the rollup rule list are reset, so a template's
                // rollup rules are dropped rather than merged with local ones.
                InitializeRollupControls();
                InitializeRollupRules();

				// Boolean rollup attributes follow the same pattern as control mode: a failed read
				// keeps the default true and passes the exception message into the warning.
				if (rollupRulesElement.HasAttribute(ManifestTags.ROLLUPRULES_ROLLUPOBJECTIVESATISIFED))
				{
					try
                    { RollupObjectiveSatisfied = XmlFunctions.GetBooleanAttribute(rollupRulesElement, ManifestTags.ROLLUPRULES_ROLLUPOBJECTIVESATISIFED); }
					catch (ScormContentPlayerApplicationException se)
					{
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Rollup Objective Satisfied", se.Message));
					}
				}
				if (rollupRulesElement.HasAttribute(ManifestTags.ROLLUPRULES_ROLLUPPROGRESSCOMPLETION))
				{
					try
                    { RollupProgressCompletion = XmlFunctions.GetBooleanAttribute(rollupRulesElement, ManifestTags.ROLLUPRULES_ROLLUPPROGRESSCOMPLETION); }
					catch (ScormContentPlayerApplicationException se)
					{
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Rollup Progress Completion", se.Message));
					}
				}
				if (rollupRulesElement.HasAttribute(ManifestTags.ROLLUPRULES_OBJECTIVEMEASUREWEIGHT))
				{
					string pd = XmlFunctions.GetCollapsableStringAttribute(rollupRulesElement, ManifestTags.ROLLUPRULES_OBJECTIVEMEASUREWEIGHT);
					// Validation and parsing use the same number style and a fresh
					// NumberFormatInfo, which carries invariant settings, so the result does not
					// depend on the thread culture. For example, "0.5" yields 0.5, while text that
					// fails validation keeps 1.0 and reports the raw text.
					if (ParserUtil.IsValidDouble(pd, NumberStyles.Any, new NumberFormatInfo()))
					{
						RollupObjectiveMeasureWeight = (double)double.Parse(pd, NumberStyles.Any, new NumberFormatInfo());
					}
					else
					{
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidDoubleError),
							"Objective Measure Weight", pd));
					}
				}

                // Rules are collected in document order. A rule whose constructor throws
                // ManifestFormatException is skipped with a warning, so the final array holds only
                // rules that were built.
                ArrayList tempSequencingRollupRules = new ArrayList();
                foreach (XmlElement seqRollupRuleElement in XmlFunctions.GetImmediateChildrenByName(rollupRulesElement, ManifestTags.ROLLUPRULES_ROLLUPRULE))
				{
					try
					{

                        SequencingRollupRule prr = new SequencingRollupRule(seqRollupRuleElement);
						tempSequencingRollupRules.Add(prr);
                        Rollup(prr);
					}
					catch (ManifestFormatException se)
					{
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Rollup Rule", se.Message));
					}
				}

				// The typed array replaces the empty default set by InitializeRollupRules a few
				// lines above.
				rollupRules = (SequencingRollupRule[])tempSequencingRollupRules.ToArray(typeof(SequencingRollupRule));
			}
            // End rollup concitions

            // Start objectives
            {
                SequencingObjective tempObjective = null;

                // When this item has no objectives element of its own but its template kept one,
                // the template's raw element is reparsed here. That replaces the cloned
                // objectives, and this item's origin rules apply to them.
                if (objectivesElement == null && templateSequencingData != null && templateSequencingData.ObjectivesElement != null)
                {
                    objectivesElement = templateSequencingData.ObjectivesElement;
                }

                if (objectivesElement != null)
				{
                    // Clears the primary objective and the objective array, discarding anything
                    // copied from the template before the element is parsed.
                    InitializeObjectiveDescription();

					ArrayList seqObjTempArray = new ArrayList();
                    // These two lists hold the global target IDs already claimed by
                    // normalized-measure writes and by satisfied-status writes, across every
                    // objective in this element, including the primary.
                    ArrayList globalMeasureMapUsed = new ArrayList();
                    ArrayList globalSatisfyMapUsed = new ArrayList();

					bool primaryObjectiveSeen = false;
					// Non-element children such as comments and whitespace fail the type test and
					// are ignored.
					foreach (XmlNode objectiveNode in objectivesElement.ChildNodes)
					{
						if (objectiveNode is XmlElement)
						{
							XmlElement seqObjectiveElement = (XmlElement)objectiveNode;
                            tempObjective = null;
							// The primary objective is recognised by qualified name, either with
							// the simple sequencing prefix or unprefixed; any other element is
							// parsed as an ordinary objective.
							if (seqObjectiveElement.Name == ManifestTags.XML_NAMESPACE_SIMPLE_SEQ + ":" + ManifestTags.PRIMARYOBJECTIVE ||
								seqObjectiveElement.Name == ManifestTags.PRIMARYOBJECTIVE)
							{
								// Only the first primary objective is used. Later ones are
								// reported and not parsed, so tempObjective stays null and their
								// maps are never checked for duplicate writes.
								if (primaryObjectiveSeen)
								{
									this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MultiplePrimaryObjectivesError)));
								}
								else
								{
									primaryObjectiveSeen = true;
									try
									{
										tempObjective = new SequencingObjective(
											seqObjectiveElement);
										// The primary is assigned before Rollup, so it stays set
										// even though it is never added to seqObjTempArray.
										PrimaryObjective = tempObjective;
                                        Rollup(tempObjective);
									}
									catch (ManifestFormatException se)
									{
										AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                                            "Primary Objective", se.Message));
									}
								}
							}
							else
							{
								try
								{
									tempObjective = new SequencingObjective(seqObjectiveElement);
                                    Rollup(tempObjective);

                                    // Objectives with an empty ID are parsed and rolled up but not
                                    // kept in the array. Their maps are still checked below,
                                    // because tempObjective is non-null.
                                    if (tempObjective.ID.Length > 0)
                                    {
                                        seqObjTempArray.Add(tempObjective);
                                    }
                                    else
                                    {
                                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ObjectiveMissingIdError)));
                                    }
                                }
								catch (ManifestFormatException se)
								{
									this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                                        "Objective", se.Message));
								}
							}

                            // The first objective to write measure or status to a target ID claims
                            // it; later writers only get a warning and keep their maps. For
                            // example, two objectives that both write normalized measure to target
                            // g1 produce one "measure" warning naming g1.
                            if (tempObjective != null)
                            {
                                foreach (SequencingObjectiveMap smap in tempObjective.Maps)
                                {
                                    if (smap.WriteNormalizedMeasure)
                                    {
                                        if (globalMeasureMapUsed.Contains(smap.TargetObjectiveId))
                                        {
                                            this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MultipleObjectivesWriteToGlobalError), "measure", smap.TargetObjectiveId));
                                        }
                                        else
                                        {
                                            globalMeasureMapUsed.Add(smap.TargetObjectiveId);
                                        }
                                    }
                                    if (smap.WriteSatisfiedStatus)
                                    {
                                        if (globalSatisfyMapUsed.Contains(smap.TargetObjectiveId))
                                        {
                                            this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MultipleObjectivesWriteToGlobalError), "status", smap.TargetObjectiveId));
                                        }
                                        else
                                        {
                                            globalSatisfyMapUsed.Add(smap.TargetObjectiveId);
                                        }
                                    }
                                }
                            }
						}
					}

					// Holds the kept objectives in document order, without the primary, which is
					// stored separately.
					objectives = (SequencingObjective[])seqObjTempArray.ToArray(typeof(SequencingObjective));

					// A present objectives element without a primary objective is reported but
					// otherwise accepted, and PrimaryObjective stays null.
					if (PrimaryObjective == null)
					{
						AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ObjectivesElementDoesnotContainPrimaryObjective)));
					}
				}

                // ADL objective extensions are applied only outside the sequencing collection,
                // after the simple objectives exist, because each entry is attached to an
                // objective that was already parsed.
                if (origin != SequencingDataOrigin.SEQUENCING_COLLECTION)
                {
                    if (adlSeqObjectivesElement == null && templateSequencingData != null && templateSequencingData.ObjectivesElement != null)
                    {
                        adlSeqObjectivesElement = templateSequencingData.AdlSeqObjectivesElement;
                    }
                    if (adlSeqObjectivesElement != null)
                    {
                        foreach (XmlNode objectiveNode in adlSeqObjectivesElement.ChildNodes)
                        {
                            if (objectiveNode is XmlElement)
                            {
                                XmlElement seqObjectiveElement = (XmlElement)objectiveNode;
                                // GetAttribute returns an empty string when objectiveID is
                                // missing, so such an entry matches nothing and gets the no-match
                                // warning below.
                                string objectiveId = seqObjectiveElement.GetAttribute("objectiveID");
                                SequencingObjective targetObjective = null;
                                // Matching is by exact ID, primary first. An ID that differs only
                                // in letter case is reported and ends the search without a match,
                                // so the entry also gets the no-match warning. For example,
                                // objectiveID "Obj1" against an objective "obj1" gives both
                                // warnings and attaches nothing.
                                if (PrimaryObjective != null && objectiveId == PrimaryObjective.ID)
                                {
                                    targetObjective = PrimaryObjective;
                                }
                                else
                                {
                                    if (PrimaryObjective != null && objectiveId != PrimaryObjective.ID && objectiveId.ToLowerInvariant() == PrimaryObjective.ID.ToLowerInvariant())
                                    {
                                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ObjectiveIdMatchesButNotInCaseError)));
                                    }
                                    foreach (SequencingObjective sobj in Objectives)
                                    {
                                        if (objectiveId == sobj.ID)
                                        {
                                            targetObjective = sobj;
                                            break;
                                        }
                                        else
                                        {
                                            if (objectiveId != sobj.ID && objectiveId.ToLowerInvariant() == sobj.ID.ToLowerInvariant())
                                            {
                                                this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ObjectiveIdMatchesButNotInCaseError)));
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (targetObjective == null)
                                {
                                    this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ObjectiveIdDoesnotMatchError)));
                                }
                                else
                                {
                                    // Each mapInfo is merged into the objective's existing map
                                    // with exactly the same target ID, or added as a new map when
                                    // none matches. A map that differs only by case is reported,
                                    // and the loop keeps looking for an exact match.
                                    foreach (XmlNode mapInfoNode in XmlFunctions.GetImmediateChildrenByName(seqObjectiveElement, ManifestTags.ADLSEQ_MAPINFO))
                                    {
                                        XmlElement mapInfoElement = mapInfoNode as XmlElement;
                                        if (mapInfoElement != null)
                                        {
                                            try
                                            {
                                                if (mapInfoElement.Attributes[ManifestTags.ADLSEQ_MAPINFO_TARGETOBJECTIVEID] == null)
                                                {
                                                    this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MapInfoWithoutTargetIdError)));
                                                    // Skips to the next mapInfo; continue inside the try
                                                    // is legal and leaves the remaining entries
                                                    // unaffected.
                                                    continue;
                                                }
                                                string targetObjectiveId = mapInfoElement.Attributes[ManifestTags.ADLSEQ_MAPINFO_TARGETOBJECTIVEID].Value;
                                                bool mapFoundInPath = false;
                                                foreach (SequencingObjectiveMap som in targetObjective.Maps)
                                                {
                                                    if (som.TargetObjectiveId == targetObjectiveId)
                                                    {
                                                        mapFoundInPath = true;
                                                        // Merging into an existing map stops the search, so
                                                        // at most one map per target ID receives this
                                                        // mapInfo.
                                                        som.AddAdlExtensionMapInfo(mapInfoElement);
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        if (som.TargetObjectiveId != targetObjectiveId && som.TargetObjectiveId.ToLowerInvariant() == targetObjectiveId.ToLowerInvariant())
                                                        {
                                                            this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.TargetObjectiveIdMatchesButNotInCaseError)));
                                                        }
                                                    }
                                                }
                                                if (!mapFoundInPath)
                                                {
                                                    // A new map is built straight from the mapInfo
                                                    // element; if that constructor throws
                                                    // ManifestFormatException, the catch below reports
                                                    // it and nothing is added.
                                                    SequencingObjectiveMap map = new SequencingObjectiveMap(mapInfoElement);
                                                    targetObjective.AddMap(map);
                                                }
                                            }
                                            catch (ManifestFormatException se)
                                            {
                                                AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                                                    "objective map (adlseq:mapInfo)", se.Message));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
			// End objectives

            // Start Sequencing rules
			if (sequencingRulesElement != null)
			{
                // Local sequencing rules replace the template's rule lists instead of being added
                // to them.
                InitializeSequencingRules();
                ArrayList tempPreConditions = new ArrayList();
                ArrayList tempPostConditions = new ArrayList();
                ArrayList tempExitConditions = new ArrayList();

                // Maps each rule context to its tag name and to the temporary list collecting that
                // context's rules. The info objects hold references to the three local lists, so
                // adding through any info object fills the lists that become arrays afterwards.
                Hashtable sequencingRuleElementTypes = new System.Collections.Hashtable(3);
                    sequencingRuleElementTypes.Add(SequencingRuleContextValue.PRE, new SequencingRulesElementInfo(ManifestTags.PRECONDITIONRULE, tempPreConditions));
                    sequencingRuleElementTypes.Add(SequencingRuleContextValue.POST, new SequencingRulesElementInfo(ManifestTags.POSTCONDITIONRULE, tempPostConditions));
                    sequencingRuleElementTypes.Add(SequencingRuleContextValue.EXIT, new SequencingRulesElementInfo(ManifestTags.EXITCONDITIONRULE, tempExitConditions));

                // Hashtable enumeration order is not defined, so the three tags may be processed
                // in any order; rules under one tag are still taken in document order.
                foreach (DictionaryEntry de in sequencingRuleElementTypes)
                {
                    SequencingRulesElementInfo elementInfo = (SequencingRulesElementInfo)de.Value;
                    string elementName = elementInfo.elementName;

                    foreach (XmlElement sqne in XmlFunctions.GetImmediateChildrenByName(sequencingRulesElement, elementName))
                    {
                        try
                        {
                            bool problemFound = false;
                            // A rule that throws ManifestFormatException while being built is
                            // reported with the tag name in the catch below and never reaches any
                            // list.
                            SequencingRule seqRule = new SequencingRule(sqne);

                            // Outside the sequencing collection, make sure that any referenced local objectives exist
                            if (origin != SequencingDataOrigin.SEQUENCING_COLLECTION)
                            {
                                // Only the first unresolved objective reference per rule is
                                // reported, because the loop breaks after it; conditions with an
                                // empty reference are not looked up.
                                foreach (SequencingRuleCondition seqCond in seqRule.RuleConditions)
                                {
                                    if (seqCond.ReferencedObjective.Length > 0 && !ObjectiveExists(seqCond.ReferencedObjective))
                                    {
                                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ReferencedGlobalObjectiveNotDefined), elementName, seqCond.ReferencedObjective));
                                        problemFound = true;
                                        break;
                                    }
                                }
                            }

                            // A rule whose action is UNDEFINED is dropped as well, and both
                            // problems can be reported for the same rule.
                            if (seqRule.Action.Value == SequencingActionValue.UNDEFINED)
                            {
                                this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequenceWithoutValidAction), elementName));
                                problemFound = true;
                            }

                            if (!problemFound)
                            {
                                // ruleInfo starts as the list for the tag being read; a rule whose
                                // type is UNKNOWN or matches the tag stays there.
                                SequencingRulesElementInfo ruleInfo = elementInfo;
                                // This rule has a type set on it.  Make sure that it matches the one referenced by the current element
                                if (seqRule.RuleType.Value != (SequencingRuleContextValue)de.Key && seqRule.RuleType.Value != SequencingRuleContextValue.UNKNOWN)
                                {
                                    this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingActionDoesNotMatchRuleTypeError), seqRule.Action.ToString(), elementInfo.elementName));
                                    // use the rule's own type instead, for this rule only
                                    ruleInfo = (SequencingRulesElementInfo)sequencingRuleElementTypes[seqRule.RuleType.Value];
                                }
                                // Adds the rule to one of the three local lists through the shared
                                // reference held by the info object.
                                ruleInfo.tempSequencingRulesArrayList.Add(seqRule);
                            }
                            // Rollup is called for every rule that was built, whether it was kept
                            // or dropped above.
                            Rollup(seqRule);
                        }
                        catch (ManifestFormatException se)
                        {
                            this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                                    elementName, se.Message));
                        }
                    }
				}

				preConditionSequencingRules = (SequencingRule[])tempPreConditions.ToArray(typeof(SequencingRule));
				postConditionSequencingRules = (SequencingRule[])tempPostConditions.ToArray(typeof(SequencingRule));
				exitSequencingRules = (SequencingRule[])tempExitConditions.ToArray(typeof(SequencingRule));

				// A rollupConsiderations element placed under sequencingRules is only reported;
				// the one parsed later is the direct child of the sequencing element.
				if (XmlFunctions.GetImmediateChildByName(sequencingRulesElement, "rollupConsiderations") != null)
				{
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.RollupConsiderationUnderSequencingRulesError)));
				}
			}
            // End Sequencing rules

            // Start Randomization controls
			if (randomizationControlsElement != null)
			{
                // Randomization and selection share one element, so both groups reset to defaults
                // whenever it is present, including values copied from a template.
                InitializeRandomizationControls();
                InitializeSelectionControls();

				if (randomizationControlsElement.HasAttribute(ManifestTags.RANDOMIZATIONCONTROLS_RANDMIZATIONTIMING))
				{
					try
					{
						RandomizationTiming = new Timing(randomizationControlsElement.GetAttribute(ManifestTags.RANDOMIZATIONCONTROLS_RANDMIZATIONTIMING));
					}
					catch (ManifestFormatException se)
					{
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Randomization Timing", se.Message));
					}
				}
                
				if (randomizationControlsElement.HasAttribute(ManifestTags.RANDOMIZATIONCONTROLS_SELECTCOUNT))
                {
					// SelectionCountStatus becomes true even if the count then fails to parse,
					// leaving SelectionCount at 0.
					SelectionCountStatus = true;
					try
					{
                        SelectionCount = new PositiveInteger(XmlFunctions.GetIntAttribute(randomizationControlsElement, ManifestTags.RANDOMIZATIONCONTROLS_SELECTCOUNT));
					}
					catch (ManifestFormatException se)
					{
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Selection Count", se.Message));
					}
				}

				// The reorder attribute is read under a literal name and stored in
				// RandomizeChildren; the same literal name is used when writing XML.
				if (randomizationControlsElement.HasAttribute("reorderChildren"))
				{
					try
					{
						RandomizeChildren = XmlFunctions.GetBooleanAttribute(randomizationControlsElement, "reorderChildren");
					}
					catch (ScormContentPlayerApplicationException se)
					{
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Randomize Children Attribute", se.Message));
					}						
				}

				if (randomizationControlsElement.HasAttribute(ManifestTags.RANDOMIZATIONCONTROLS_SELECTIONTIMING))
				{
					try
					{
						SelectionTiming = new Timing(randomizationControlsElement.GetAttribute(ManifestTags.RANDOMIZATIONCONTROLS_SELECTIONTIMING));
                        // The ON_EACH_NEW_ATTEMPT value is still stored; the warning only flags
                        // it.
                        if (SelectionTiming.Value == TimingValue.ON_EACH_NEW_ATTEMPT)
                        {
                            AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SelectionTimingUndefinedBehaviorError)));
                        }
                    }
					catch (ManifestFormatException se)
					{
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Selection Timing", se.Message));
					}	
				}
			}
            // End Randomization controls

            // Start Deliver controls
			if (deliveryControlsElement != null)
			{
                // Resets tracked to true and both content flags to false before the attributes are
                // read.
                InitializeDeliveryControls();

				if (deliveryControlsElement.HasAttribute(ManifestTags.DELIVERYCONTROLS_TRACKED))
				{
					try
					{
						Tracked = XmlFunctions.GetBooleanAttribute(deliveryControlsElement, ManifestTags.DELIVERYCONTROLS_TRACKED);
					}
					catch (ScormContentPlayerApplicationException se)
					{
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Tracked attribute", se.Message));
					}
                }

                if (deliveryControlsElement.HasAttribute(ManifestTags.DELIVERYCONTROLS_COMPLETIONSETBYCONTENT))
				{
					try
					{
                        CompletionSetByContent = XmlFunctions.GetBooleanAttribute(deliveryControlsElement, ManifestTags.DELIVERYCONTROLS_COMPLETIONSETBYCONTENT);
					}
					catch (ScormContentPlayerApplicationException se)
					{
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Completion Set By Content attribute", se.Message));
					}
				}

                if (deliveryControlsElement.HasAttribute(ManifestTags.DELIVERYCONTROLS_OBJECTIVESETBYCONTENT))
				{
					try
					{
                        ObjectiveSetByContent = XmlFunctions.GetBooleanAttribute(deliveryControlsElement, ManifestTags.DELIVERYCONTROLS_OBJECTIVESETBYCONTENT);
					}
					catch (ScormContentPlayerApplicationException se)
					{
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Objective Set By Content attribute", se.Message));
					}
				}
			}
            // End Deliver controls

            // Start Contrain Choice controls
            if (constrainedChoiceConsiderationsElement != null)
            {
                // Resets both constrained-choice flags to false, so a template's values survive
                // only when this element is absent.
                InitializeConstrainChoiceControls();

                if (constrainedChoiceConsiderationsElement.HasAttribute(ManifestTags.ADLSEQ_PREVENTACTIVATION))
                {
                    try
                    {
                        PreventActivation = XmlFunctions.GetBooleanAttribute(constrainedChoiceConsiderationsElement, ManifestTags.ADLSEQ_PREVENTACTIVATION);
                    }
                    catch (ScormContentPlayerApplicationException se)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Prevent Activation attribute", se.Message));
                    }
                }

                if (constrainedChoiceConsiderationsElement.HasAttribute(ManifestTags.ADLSEQ_CONSTRAINCHOICE))
                {
                    try
                    {
                        ConstrainChoice = XmlFunctions.GetBooleanAttribute(constrainedChoiceConsiderationsElement, ManifestTags.ADLSEQ_CONSTRAINCHOICE);
                    }
                    catch (ScormContentPlayerApplicationException se)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Constrain Choice attribute", se.Message));
                    }
                }
            }
            // End Contrain Choice controls

            // Start rollup Considerations
			if (rollupConsiderationsElement != null)
			{
                // Resets measureSatisfactionIfActive to true and all four RequiredFor values to
                // ALWAYS before the attributes are read.
                InitializeRollupConsiderationControls();

                if (rollupConsiderationsElement.HasAttribute(ManifestTags.ADLSEQ_REQUIREDFORSATISFIED))
                {
                    try
                    {
                        // The attribute text is read with the collapsable-string reader and handed
                        // to RequiredFor. If that constructor throws ManifestFormatException, the
                        // value stays ALWAYS and a warning is recorded.
                        RequiredForSatisfied = new RequiredFor(XmlFunctions.GetCollapsableStringAttribute(rollupConsiderationsElement, ManifestTags.ADLSEQ_REQUIREDFORSATISFIED));
                    }
                    catch (ManifestFormatException se)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Required For Satisfied attribute", se.Message));
                    }
                }
                if (rollupConsiderationsElement.HasAttribute(ManifestTags.ADLSEQ_REQUIREDFORNOTSATISFIED))
                {
                    try
                    {
                        RequiredForNotSatisfied = new RequiredFor(XmlFunctions.GetCollapsableStringAttribute(rollupConsiderationsElement, ManifestTags.ADLSEQ_REQUIREDFORNOTSATISFIED));
                    }
                    catch (ManifestFormatException se)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Required For Not Satisfied attribute", se.Message));
                    }
                }
                if (rollupConsiderationsElement.HasAttribute(ManifestTags.ADLSEQ_REQUIREDFORCOMPLETED))
                {
                    try
                    {
                        RequiredForCompleted = new RequiredFor(XmlFunctions.GetCollapsableStringAttribute(rollupConsiderationsElement, ManifestTags.ADLSEQ_REQUIREDFORCOMPLETED));
                    }
                    catch (ManifestFormatException se)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Required For Completed attribute", se.Message));
                    }
                }
                if (rollupConsiderationsElement.HasAttribute(ManifestTags.ADLSEQ_REQUIREDFORINCOMPLETE))
                {
                    try
                    {
                        RequiredForIncomplete = new RequiredFor(XmlFunctions.GetCollapsableStringAttribute(rollupConsiderationsElement, ManifestTags.ADLSEQ_REQUIREDFORINCOMPLETE));
                    }
                    catch (ManifestFormatException se)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Required For Incomplete attribute", se.Message));
                    }
                }



                if (rollupConsiderationsElement.HasAttribute(ManifestTags.ADLSEQ_MEASURESATISIFACTIONIFACTIVE))
				{
					try
					{
                        MeasureSatisfactionIfActive = XmlFunctions.GetBooleanAttribute(rollupConsiderationsElement, ManifestTags.ADLSEQ_MEASURESATISIFACTIONIFACTIVE);
					}
					catch (ScormContentPlayerApplicationException se)
					{
						this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "Measure Satisfaction If Active attribute", se.Message));
					}
                }
			}
            // End rollup Considerations

			// Start Navigation controls
            {
                // defaultSeqData is created only for leaf and cluster origins, where it serves as
                // the baseline the parsed values are compared with.
                SequencingData defaultSeqData;
                string hideText = "";
                // Presentation flags are reset only when a presentation element is supplied;
                // otherwise the defaults or the template's copied flags remain.
                if (elPresentation != null)
                {
                    InitializePresentationControls();

                    XmlElement childNi = XmlFunctions.GetImmediateChildByName(elPresentation, ManifestTags.NAVIGATIONINTERFACE);
                    if (childNi != null)
                    {
                        foreach (XmlNode hn in childNi)
                        {
                            if (hn.NodeType == XmlNodeType.Element)
                            {
                                XmlElement childEl = (XmlElement)hn;
                                // Matching uses LocalName, so hideLMSUI is recognised with any
                                // prefix. The text is trimmed and compared case-sensitively, and a
                                // repeated value just sets the same flag again.
                                if (childEl.LocalName == ManifestTags.HIDELMSUI)
                                {
                                    hideText = childEl.InnerText.Trim();
                                    if (hideText == ManifestTags.HIDELMSUI_PREVIOUS)
                                    {
                                        HidePrevious = true;
                                    }
                                    else if (hideText == ManifestTags.HIDELMSUI_CONTINUE)
                                    {
                                        HideContinue = true;
                                    }
                                    else if (hideText == ManifestTags.HIDELMSUI_EXIT)
                                    {
                                        HideExit = true;
                                    }
                                    else if (hideText == ManifestTags.HIDELMSUI_ABANDON)
                                    {
                                        HideAbandon = true;
                                    }
                                    else if (hideText == ManifestTags.HIDELMSUI_ABANDONALL)
                                    {
                                        HideAbandonAll = true;
                                    }
                                    else if (hideText == ManifestTags.HIDELMSUI_EXITALL)
                                    {
                                        HideExitAll = true;
                                    }
                                    else if (hideText == ManifestTags.HIDELMSUI_SUSPENDALL)
                                    {
                                        HideSuspendAll = true;
                                    }
                                    else
                                    {
                                        // Unrecognised text is reported and sets no flag.
                                        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidPresentationElementToHideError)));
                                    }
                                }
                            }
                        }
                    }
                }

                // Leaf-node checks: each control-mode, constrained-choice, randomization and
                // selection setting compared below that differs from its default is reported but
                // kept, as is any exit or rollup rule. For example, a leaf whose controlMode sets
                // flow true gets one warning naming Flow, and ControlFlow stays true.
                if (origin == SequencingDataOrigin.LEAF_NODE)
                {
                    defaultSeqData = new SequencingData();
                    defaultSeqData.InitializePropertiesToDefaultValues();

                    if (ControlChoice != defaultSeqData.ControlChoice)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingLeafNodeError), "Sequencing Control Mode", "Control Choice"));
                    }
                    if (ControlFlow != defaultSeqData.ControlFlow)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingLeafNodeError), "Sequencing Control Mode", "Flow"));
                    }
                    if (ControlForwardOnly != defaultSeqData.ControlForwardOnly)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingLeafNodeError), "Sequencing Control Mode", "Forward Only"));
                    }
                    if (UseCurrentAttemptObjectiveInformation != defaultSeqData.UseCurrentAttemptObjectiveInformation)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingLeafNodeError), "Sequencing Control Mode", "Use Current Attempt Objective Info"));
                    }
                    if (UseCurrentAttemptProgressInformation != defaultSeqData.UseCurrentAttemptProgressInformation)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingLeafNodeError), "Sequencing Control Mode", "Use CurrentAttempt Progress Info"));
                    }
                    // constrained choice considerations
                    if (ConstrainChoice != defaultSeqData.ConstrainChoice)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingSetLeafNodeError), "Constrain Choice"));
                    }
                    if (PreventActivation != defaultSeqData.PreventActivation)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingSetLeafNodeError), "Prevent Activation"));
                    }
                    // exit rules
                    if (exitSequencingRules.Length > 0)
                    {
                        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ExitActionLeafNodeError)));
                    }
                    // rollup rules
                    if (rollupRules.Length > 0)
                    {
                        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.RollupRuleLeafNodeError)));
                    }
                    // randomization controls
                    if (RandomizationTiming.Value != defaultSeqData.RandomizationTiming.Value)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingLeafNodeError), "Randomization Control", "Randomization Timing"));
                    }
                    if (SelectionCount.Value != defaultSeqData.SelectionCount.Value)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingLeafNodeError), "Selection Control", "Selection Count"));
                    }
                    if (RandomizeChildren != defaultSeqData.RandomizeChildren)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingLeafNodeError), "Randomization Control", "Randomize Children Attribute"));
                    }
                    if (SelectionTiming.Value != defaultSeqData.SelectionTiming.Value)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingLeafNodeError), "Selection Control", "Selection Timing"));
                    }
                }
                else if (origin == SequencingDataOrigin.CLUSTER_NODE)
                {
                    defaultSeqData = new SequencingData();
                    defaultSeqData.InitializePropertiesToDefaultValues();

                    if (CompletionSetByContent != defaultSeqData.CompletionSetByContent)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingClusterNodeError), "Delivery Control", "Completion Set by Content attribute"));
                    }
                    if (ObjectiveSetByContent != defaultSeqData.ObjectiveSetByContent)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingClusterNodeError), "Delivery Control", "Objective Set by Content attribute"));
                    }
                    if (HidePrevious != defaultSeqData.HidePrevious || HideContinue != defaultSeqData.HideContinue || 
                        HideExit != defaultSeqData.HideExit || HideExitAll != defaultSeqData.HideExitAll || 
                        HideAbandon != defaultSeqData.HideAbandon || HideAbandonAll != defaultSeqData.HideAbandonAll || HideSuspendAll != defaultSeqData.HideSuspendAll)
                    {
                        this.AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingClusterNodeError), "Hide LMS UI directive"));
                    }
                }
            }
            // End Navigation controls
        }

        /// <summary>
        /// Convenience method to add Precondition rule to the list
        /// </summary>
        public void AddPreConditionSequencingRule(SequencingRule rule)
        {
            // Builds a new array one element longer and assigns it through the property, so an
            // array reference obtained earlier keeps its old contents. Each call copies the whole
            // list.
            ArrayList tempPreConditions = new ArrayList(PreConditionSequencingRules);
            tempPreConditions.Add(rule);
            PreConditionSequencingRules = tempPreConditions.ToArray(typeof(SequencingRule)) as SequencingRule[];
        }

        /// <summary>
        /// Convenience method to add Postcondition rule to the list
        /// </summary>
        public void AddPostConditionSequencingRule(SequencingRule rule)
        {
            // Same copy-and-replace approach as the pre-condition helper, applied to the
            // post-condition list.
            ArrayList tempPostConditions = new ArrayList(PostConditionSequencingRules);
            tempPostConditions.Add(rule);
            PostConditionSequencingRules = tempPostConditions.ToArray(typeof(SequencingRule)) as SequencingRule[];
        }

        /// <summary>
        /// Convenience method to add exit rule to the list
        /// </summary>
        public void AddExitSequencingRule(SequencingRule rule)
        {
            // Same copy-and-replace approach for exit rules; no leaf-node check runs here, unlike
            // during parsing.
            ArrayList tempExitConditions = new ArrayList(ExitSequencingRules);
            tempExitConditions.Add(rule);
            ExitSequencingRules = tempExitConditions.ToArray(typeof(SequencingRule)) as SequencingRule[];
        }

        /// <summary>
        /// Starts from a blank default instance and fills it through the shared copier. Rule and
        /// objective arrays therefore hold per-element clones, while the other properties are
        /// assigned directly. Identifierref, ScormObjectId and the raw objectives elements are not
        /// carried over.
        /// </summary>
        public SequencingData Clone()
        {
            SequencingData clone = new SequencingData();
            CopyPropertiesFromOneObjectToAnother(clone, this);
            return clone;
        }

        /// <summary>
        /// The reset matters because the copier appends to the target's existing rule and objective
        /// arrays; after the reset those arrays are empty, so only the template's items remain.
        /// </summary>
        private void InitializePropertiesFromObject(SequencingData secondaryObject)
        {
            InitializePropertiesToDefaultValues();
            CopyPropertiesFromOneObjectToAnother(this, secondaryObject);
        }

        /// <summary>
        /// Sets every section to its default through the section helpers. The parser also calls
        /// single helpers to reset one section when that section's element is present.
        /// </summary>
        private void InitializePropertiesToDefaultValues()
        {
            Identifier = "";
            Identifierref = "";
            InitializeSequencingControlModes();
            InitializeConstrainChoiceControls();
            InitializeSequencingRules();
            InitializeLimitConditions();
            InitializeRollupRules();
            InitializeRollupControls();
            InitializeRollupConsiderationControls();
            InitializeObjectiveDescription();
            InitializeSelectionControls();
            InitializeRandomizationControls();
            InitializeDeliveryControls();
            InitializePresentationControls();
        }

        /// <summary>
        /// These are the control-mode defaults the leaf-node checks compare against.
        /// </summary>
        private void InitializeSequencingControlModes()
        {
            ControlChoice = true;
            ControlChoiceExit = true;
            ControlFlow = false;
            ControlForwardOnly = false;
            UseCurrentAttemptObjectiveInformation = true;
            UseCurrentAttemptProgressInformation = true;
        }

        private void InitializeConstrainChoiceControls()
        {
            ConstrainChoice = false;
            PreventActivation = false;
        }

        /// <summary>
        /// Empty arrays rather than null let the copier, the Add helpers and both serializers
        /// enumerate without null checks.
        /// </summary>
        private void InitializeSequencingRules()
        {
            preConditionSequencingRules = new SequencingRule[0];
            postConditionSequencingRules = new SequencingRule[0];
            exitSequencingRules = new SequencingRule[0];
        }

        private void InitializeLimitConditions()
        {
            LimitConditionAttemptControl = false;
            // Zero means no limit was read; the control flag, not this value, decides whether
            // ToXmlElement writes the limit.
            LimitConditionAttemptLimit = new PositiveInteger(0);
            LimitConditionAttemptAbsoluteDurationControl = false;
            LimitConditionAttemptAbsoluteDurationLimit = "";
        }

        private void InitializeRollupRules()
        {
            rollupRules = new SequencingRollupRule[0];
        }

        private void InitializeRollupControls()
        {
            RollupObjectiveSatisfied = true;
            // A weight of 1.0 is what ToXmlElement writes when no objectiveMeasureWeight attribute
            // was parsed.
            RollupObjectiveMeasureWeight = 1.0;
            RollupProgressCompletion = true;
        }

        private void InitializeRollupConsiderationControls()
        {
            // ALWAYS for all four RequiredFor values is the baseline that a present
            // rollupConsiderations element starts from.
            MeasureSatisfactionIfActive = true;
            RequiredForSatisfied = new RequiredFor(RequiredForValue.ALWAYS);
            RequiredForNotSatisfied = new RequiredFor(RequiredForValue.ALWAYS);
            RequiredForCompleted = new RequiredFor(RequiredForValue.ALWAYS);
            RequiredForIncomplete = new RequiredFor(RequiredForValue.ALWAYS);
        }

        private void InitializeObjectiveDescription()
        {
            // A null primary is a valid state: ToJavaScriptObject writes the literal null for it,
            // and ToXmlElement omits the primary element.
            PrimaryObjective = null;
            objectives = new SequencingObjective[0];
        }

        private void InitializeSelectionControls()
        {
            // NEVER timing with a count of 0 and the status off is the state the leaf-node checks
            // treat as unchanged.
            SelectionTiming = new Timing(TimingValue.NEVER);
            SelectionCountStatus = false;
            SelectionCount = new PositiveInteger(0);
        }

        private void InitializeRandomizationControls()
        {
            RandomizationTiming = new Timing(TimingValue.NEVER);
            RandomizeChildren = false;
        }

        private void InitializeDeliveryControls()
        {
            // Tracked is the only delivery flag that defaults to true.
            Tracked = true;
            CompletionSetByContent = false;
            ObjectiveSetByContent = false;
        }

        private void InitializePresentationControls()
        {
            HidePrevious = false;
            HideContinue = false;
            HideExit = false;
            HideAbandon = false;
            HideSuspendAll = false;
            HideAbandonAll = false;
            HideExitAll = false;
        }

        /// <summary>
        /// Pairs a rule tag name with the list collecting that context's rules; it is used only
        /// inside the parsing constructor.
        /// </summary>
        private class SequencingRulesElementInfo
        {
            public string elementName;
            public ArrayList tempSequencingRulesArrayList;

            public SequencingRulesElementInfo(string p_elementName, ArrayList p_tempRules)
            {
                elementName = p_elementName;
                tempSequencingRulesArrayList = p_tempRules;
            }
        }

        /// <summary>
        /// Copies scalar settings by assignment. Rule, rollup rule and objective arrays are copied
        /// by cloning each element and appending it to whatever the target already holds, so
        /// callers reset the target first to avoid duplicates. Identifierref, ScormObjectId and the
        /// raw objectives elements are not copied.
        /// </summary>
        private static void CopyPropertiesFromOneObjectToAnother(SequencingData to, SequencingData from)
        {
            to.Identifier = from.Identifier;
            to.ControlChoice = from.ControlChoice;
            to.ControlChoiceExit = from.ControlChoiceExit;
            to.ControlFlow = from.ControlFlow;
            to.ControlForwardOnly = from.ControlForwardOnly;
            to.UseCurrentAttemptObjectiveInformation = from.UseCurrentAttemptObjectiveInformation;
            to.UseCurrentAttemptProgressInformation = from.UseCurrentAttemptProgressInformation;

            to.ConstrainChoice = from.ConstrainChoice;
            to.PreventActivation = from.PreventActivation;

            to.LimitConditionAttemptControl = from.LimitConditionAttemptControl;
            to.LimitConditionAttemptLimit = from.LimitConditionAttemptLimit;
            to.LimitConditionAttemptAbsoluteDurationControl = from.LimitConditionAttemptAbsoluteDurationControl;
            to.LimitConditionAttemptAbsoluteDurationLimit = from.LimitConditionAttemptAbsoluteDurationLimit;

            to.RollupObjectiveSatisfied = from.RollupObjectiveSatisfied;
            to.RollupObjectiveMeasureWeight = from.RollupObjectiveMeasureWeight;
            to.RollupProgressCompletion = from.RollupProgressCompletion;
            to.MeasureSatisfactionIfActive = from.MeasureSatisfactionIfActive;
            to.RequiredForSatisfied = from.RequiredForSatisfied;
            to.RequiredForNotSatisfied = from.RequiredForNotSatisfied;
            to.RequiredForCompleted = from.RequiredForCompleted;
            to.RequiredForIncomplete = from.RequiredForIncomplete;

            to.SelectionTiming = from.SelectionTiming;
            to.SelectionCountStatus = from.SelectionCountStatus;
            to.SelectionCount = from.SelectionCount;

            to.RandomizationTiming = from.RandomizationTiming;
            to.RandomizeChildren = from.RandomizeChildren;

            to.Tracked = from.Tracked;
            to.CompletionSetByContent = from.CompletionSetByContent;
            to.ObjectiveSetByContent = from.ObjectiveSetByContent;

            // Lists are seeded from the target's current arrays, so existing target entries come
            // first and source clones follow. For example, a target with one pre rule and a source
            // with two ends up with three.
            ArrayList tempPreRules = new ArrayList(to.PreConditionSequencingRules);
            ArrayList tempPostRules = new ArrayList(to.PostConditionSequencingRules);
            ArrayList tempExitRules = new ArrayList(to.ExitSequencingRules);
            ArrayList tempRup = new ArrayList(to.RollupRules);
            ArrayList tempObj = new ArrayList(to.Objectives);

            foreach (SequencingRule psr in from.PreConditionSequencingRules)
            {
                tempPreRules.Add(psr.Clone());
            }
            foreach (SequencingRule psr in from.PostConditionSequencingRules)
            {
                tempPostRules.Add(psr.Clone());
            }
            foreach (SequencingRule psr in from.ExitSequencingRules)
            {
                tempExitRules.Add(psr.Clone());
            }

            // The typed arrays are assigned to the fields directly rather than through the
            // properties; the effect is the same, since the setters only store the value.
            to.preConditionSequencingRules = (SequencingRule[])tempPreRules.ToArray(typeof(SequencingRule));
            to.postConditionSequencingRules = (SequencingRule[])tempPostRules.ToArray(typeof(SequencingRule));
            to.exitSequencingRules = (SequencingRule[])tempExitRules.ToArray(typeof(SequencingRule));

            foreach (SequencingRollupRule prr in from.RollupRules)
            {
                tempRup.Add(prr.Clone());
            }
            to.rollupRules = (SequencingRollupRule[])tempRup.ToArray(typeof(SequencingRollupRule));

            // The primary objective is replaced, not merged: it becomes a clone when the source
            // has one and null otherwise.
            if (from.PrimaryObjective != null)
            {
                to.PrimaryObjective = from.PrimaryObjective.Clone();
            }
            else
            {
                to.PrimaryObjective = null;
            }
            foreach (SequencingObjective so in from.Objectives)
            {
                tempObj.Add(so.Clone());
            }
            to.objectives = (SequencingObjective[])tempObj.ToArray(typeof(SequencingObjective));

            to.HidePrevious = from.HidePrevious;
            to.HideContinue = from.HideContinue;
            to.HideExit = from.HideExit;
            to.HideAbandon = from.HideAbandon;
            to.HideSuspendAll = from.HideSuspendAll;
            to.HideAbandonAll = from.HideAbandonAll;
            to.HideExitAll = from.HideExitAll;
        }

        /// <summary>
        /// Exact, case-sensitive lookup over the primary objective and then the kept objectives. It
        /// returns false when nothing matches, including when no objectives were parsed, and is
        /// called only for non-empty references.
        /// </summary>
        private bool ObjectiveExists(string refObjId)
        {
            bool result = false;
            if (PrimaryObjective != null && PrimaryObjective.ID == refObjId)
            {
                result = true;
            }
            else
            {
                foreach (SequencingObjective refObj in this.Objectives)
                {
                    if (refObj.ID == refObjId)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a JavaScript object (data type) representation of this sequencing data
        /// </summary>
        /// <returns>Returns a string that represents a JavaScript object (data type)</returns>
        override public string ToJavaScriptObject(string tabPrefix)
        {
            // Emits a positional constructor call with one argument per line. Because the
            // arguments are positional, inserting, removing or moving a line shifts every later
            // argument for whatever reads this text.
            StringBuilder temp = new StringBuilder();

            temp.Append("new SequencingData (\r\n");
            // Arguments are indented one tab deeper than the caller's prefix, and the nested
            // collections and primary objective receive that deeper prefix as well.
            tabPrefix += "\t";

            temp.Append(tabPrefix + JavaScript.Write(this.identifier) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.identifierref) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.controlChoice) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.controlChoiceExit) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.controlFlow) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.controlForwardOnly) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.useCurrentAttemptObjectiveInformation) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.useCurrentAttemptProgressInformation) + ", \r\n");

            temp.Append(tabPrefix + JavaScript.Write(this.constrainChoice) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.preventActivation) + ", \r\n");

            // Collections get tabPrefix as an argument instead of having it prepended here.
            temp.Append(JavaScript.WriteCollectionAsArray(this.preConditionSequencingRules, tabPrefix) + ", \r\n");
            temp.Append(JavaScript.WriteCollectionAsArray(this.postConditionSequencingRules, tabPrefix) + ", \r\n");
            temp.Append(JavaScript.WriteCollectionAsArray(this.exitSequencingRules, tabPrefix) + ", \r\n");

            temp.Append(tabPrefix + JavaScript.Write(this.limitConditionAttemptControl) + ", \r\n");
            // The explicit int conversion turns the PositiveInteger into a plain number for
            // output.
            temp.Append(tabPrefix + JavaScript.Write((int)this.limitConditionAttemptLimit) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.limitConditionAttemptAbsoluteDurationControl) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.limitConditionAttemptAbsoluteDurationLimit) + ", \r\n");

            temp.Append(JavaScript.WriteCollectionAsArray(this.rollupRules, tabPrefix) + ", \r\n");

            temp.Append(tabPrefix + JavaScript.Write(this.rollupObjectiveSatisfied) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.rollupObjectiveMeasureWeight) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.rollupProgressCompletion) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.measureSatisfactionIfActive) + ", \r\n");
            // RequiredFor values, and later the timings, are passed as their ToString text, so the
            // output carries their string form.
            temp.Append(tabPrefix + JavaScript.Write(this.requiredForSatisfied.ToString()) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.requiredForNotSatisfied.ToString()) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.requiredForCompleted.ToString()) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.requiredForIncomplete.ToString()) + ", \r\n");

            string po;
            // A missing primary objective becomes the literal null argument, keeping the argument
            // positions intact.
            if (this.primaryObjective == null)
            {
                po = "null";
            }
            else
            {
                po = this.primaryObjective.ToJavaScriptObject(tabPrefix);
            }
            temp.Append(tabPrefix + po + ", \r\n");
            temp.Append(JavaScript.WriteCollectionAsArray(this.objectives, tabPrefix) + ", \r\n");


            temp.Append(tabPrefix + JavaScript.Write(this.selectionTiming.ToString()) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.selectionCountStatus) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write((int)this.selectionCount) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.randomizationTiming.ToString()) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.randomizeChildren) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.tracked) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.completionSetByContent) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.objectiveSetByContent) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.hidePrevious) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.hideContinue) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.hideExit) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.hideAbandon) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.hideSuspendAll) + ", \r\n");
            temp.Append(tabPrefix + JavaScript.Write(this.hideAbandonAll) + ", \r\n");
            // The last argument has no trailing comma, and the closing parenthesis is written with
            // the deeper prefix.
            temp.Append(tabPrefix + JavaScript.Write(this.hideExitAll) + "\r\n");

            temp.Append(tabPrefix + ")");

            return temp.ToString();
        }


        public XmlElement ToXmlElement(XmlDocument doc)
        {
            // Every section element is emitted whether or not it was present in the source,
            // carrying current values, including defaults; the second CreateElement argument is
            // the namespace URI.
            XmlElement seqElem = doc.CreateElement("sequencing", "imsss");

            seqElem.SetAttribute(ManifestTags.ID, identifier);
            seqElem.SetAttribute(ManifestTags.IDREF, identifierref);

            XmlElement controlModeElem = doc.CreateElement("controlMode", "imsss");
            // Control-mode flags are written as "1" or "0".
            controlModeElem.SetAttribute(ManifestTags.CONTROLMODE_CHOICE, (controlChoice ? "1" : "0"));
            controlModeElem.SetAttribute(ManifestTags.CONTROLMODE_CHOICEEXIT, (controlChoiceExit ? "1" : "0"));
            controlModeElem.SetAttribute(ManifestTags.CONTROLMODE_FLOW, (controlFlow ? "1" : "0"));
            controlModeElem.SetAttribute(ManifestTags.CONTROLMODE_FORWARDONLY, (controlForwardOnly ? "1" : "0"));
            controlModeElem.SetAttribute(ManifestTags.CONTROLMODE_USECURRENTATTEMPTOBJECTIVEINFO, (useCurrentAttemptObjectiveInformation ? "1" : "0"));
            controlModeElem.SetAttribute(ManifestTags.CONTROLMODE_USECURRENTATTEMPTPROGRESSINFO, (useCurrentAttemptProgressInformation ? "1" : "0"));

            seqElem.AppendChild(controlModeElem);

            XmlElement limitConditionElem = doc.CreateElement("limitConditions", "imsss");
            // limitConditions is always appended but gets attributes only for limits whose control
            // flag is set, so it can be an empty element.
            if (LimitConditionAttemptControl)
            {
                limitConditionElem.SetAttribute("attemptLimit", ((int)LimitConditionAttemptLimit).ToString());
            }
            if (LimitConditionAttemptAbsoluteDurationControl)
            {
                limitConditionElem.SetAttribute("attemptAbsoluteDurationLimit", (LimitConditionAttemptAbsoluteDurationLimit));
            }
            seqElem.AppendChild(limitConditionElem);

            XmlElement rollupRuleElem = doc.CreateElement("rollupRules", "imsss");
            rollupRuleElem.SetAttribute("rollupObjectiveSatisfied", (RollupObjectiveSatisfied ? "1" : "0"));
            rollupRuleElem.SetAttribute("rollupProgressCompletion", (RollupProgressCompletion ? "1" : "0"));
            // InvariantCulture keeps the decimal point stable, matching the invariant parsing in
            // the constructor; for example, 0.5 is written as "0.5" under any culture.
            rollupRuleElem.SetAttribute("objectiveMeasureWeight", (RollupObjectiveMeasureWeight).ToString(CultureInfo.InvariantCulture));
            foreach (SequencingRollupRule r in RollupRules)
            {
                rollupRuleElem.AppendChild(r.ToXmlElement(doc));
            }
            seqElem.AppendChild(rollupRuleElem);

            XmlElement randomizationElement = doc.CreateElement("randomizationControls", "imsss");
            randomizationElement.SetAttribute("randomizationTiming", RandomizationTiming.ToString());
            // selectCount is written only when SelectionCountStatus shows it was present on input.
            if (SelectionCountStatus)
            {
                randomizationElement.SetAttribute("selectCount", SelectionCount.ToString());
            }
            // This flag and the three delivery flags below use bool.ToString, which gives "True"
            // or "False", while most other flags in this method use "1" or "0".
            randomizationElement.SetAttribute("reorderChildren", RandomizeChildren.ToString());
            randomizationElement.SetAttribute("selectionTiming", SelectionTiming.ToString());
            seqElem.AppendChild(randomizationElement);

            XmlElement deliveryControlsElement = doc.CreateElement("deliveryControls", "imsss");
            deliveryControlsElement.SetAttribute("tracked", Tracked.ToString());
            deliveryControlsElement.SetAttribute("completionSetByContent", CompletionSetByContent.ToString());
            deliveryControlsElement.SetAttribute("objectiveSetByContent", ObjectiveSetByContent.ToString());

            seqElem.AppendChild(deliveryControlsElement);

            // The constrained-choice and rollup-considerations elements are created with the
            // adlseq namespace argument instead of imsss.
            XmlElement constrainedChoiceElement = doc.CreateElement("constrainedChoiceConsiderations", "adlseq");
            constrainedChoiceElement.SetAttribute("constrainChoice", ConstrainChoice ? "1" : "0");
            constrainedChoiceElement.SetAttribute("preventActivation", PreventActivation ? "1" : "0");
            seqElem.AppendChild(constrainedChoiceElement);

            XmlElement rollupConsiderationsElement = doc.CreateElement("rollupConsiderations", "adlseq");
            rollupConsiderationsElement.SetAttribute("requiredForSatisfied", RequiredForSatisfied.ToString());
            rollupConsiderationsElement.SetAttribute("requiredForNotSatisfied", RequiredForNotSatisfied.ToString());
            rollupConsiderationsElement.SetAttribute("requiredForCompleted", RequiredForCompleted.ToString());
            rollupConsiderationsElement.SetAttribute("requiredForIncomplete", RequiredForIncomplete.ToString());
            rollupConsiderationsElement.SetAttribute("measureSatisfactionIfActive", MeasureSatisfactionIfActive ? "1" : "0");
            seqElem.AppendChild(rollupConsiderationsElement);

            XmlElement sequencingRulesElement = doc.CreateElement("sequencingRules", "imsss");
            // Rules are written grouped by list: pre, then post, then exit. Each is written with
            // the tag of the list it sits in, not its own rule type.
            foreach (SequencingRule preRule in PreConditionSequencingRules)
            {
                sequencingRulesElement.AppendChild(preRule.ToXmlElement(ManifestTags.PRECONDITIONRULE, ManifestTags.XML_NAMESPACE_SIMPLE_SEQ, doc));
            }
            foreach (SequencingRule postRule in PostConditionSequencingRules)
            {
                sequencingRulesElement.AppendChild(postRule.ToXmlElement(ManifestTags.POSTCONDITIONRULE, ManifestTags.XML_NAMESPACE_SIMPLE_SEQ, doc));
            }
            foreach (SequencingRule exitRule in ExitSequencingRules)
            {
                sequencingRulesElement.AppendChild(exitRule.ToXmlElement(ManifestTags.EXITCONDITIONRULE, ManifestTags.XML_NAMESPACE_SIMPLE_SEQ, doc));
            }
            seqElem.AppendChild(sequencingRulesElement);

            // The primary objective is written first under its own tag, and the other objectives
            // follow under the ordinary objective tag; the parser recognises the primary by that
            // tag name.
            XmlElement objectivesElement = doc.CreateElement(ManifestTags.OBJECTIVES, ManifestTags.XML_NAMESPACE_SIMPLE_SEQ);
            if (PrimaryObjective != null)
            {
                objectivesElement.AppendChild(PrimaryObjective.ToXmlElement(ManifestTags.PRIMARYOBJECTIVE, ManifestTags.XML_NAMESPACE_SIMPLE_SEQ, doc));
            }
            foreach (SequencingObjective o in Objectives)
            {
                objectivesElement.AppendChild(o.ToXmlElement(ManifestTags.OBJECTIVE, ManifestTags.XML_NAMESPACE_SIMPLE_SEQ, doc));
            }
            seqElem.AppendChild(objectivesElement);

            return seqElem;
        }

        /// <summary>
        /// Writes one hideLMSUI element per true flag, in a fixed order; with no flags set,
        /// navigationInterface is written empty.
        /// </summary>
        public XmlElement PresentationToXmlElement(XmlDocument doc)
        {
            XmlElement presentationElem = doc.CreateElement(ManifestTags.PRESENTATION, ManifestTags.ADLNAV);

            XmlElement navigationInterfaceElem = doc.CreateElement(ManifestTags.NAVIGATIONINTERFACE, ManifestTags.ADLNAV);
            if (HidePrevious)
            {
                XmlElement temp = doc.CreateElement(ManifestTags.HIDELMSUI, ManifestTags.ADLNAV);
                XmlText temp2 = doc.CreateTextNode(ManifestTags.HIDELMSUI_PREVIOUS);
                temp.AppendChild(temp2);
                navigationInterfaceElem.AppendChild(temp);
            }
            if (HideContinue)
            {
                XmlElement temp = doc.CreateElement(ManifestTags.HIDELMSUI, ManifestTags.ADLNAV);
                XmlText temp2 = doc.CreateTextNode(ManifestTags.HIDELMSUI_CONTINUE);
                temp.AppendChild(temp2);
                navigationInterfaceElem.AppendChild(temp);
            }
            if (HideExit)
            {
                XmlElement temp = doc.CreateElement(ManifestTags.HIDELMSUI, ManifestTags.ADLNAV);
                XmlText temp2 = doc.CreateTextNode(ManifestTags.HIDELMSUI_EXIT);
                temp.AppendChild(temp2);
                navigationInterfaceElem.AppendChild(temp);
            }
            if (HideAbandon)
            {
                XmlElement temp = doc.CreateElement(ManifestTags.HIDELMSUI, ManifestTags.ADLNAV);
                XmlText temp2 = doc.CreateTextNode(ManifestTags.HIDELMSUI_ABANDON);
                temp.AppendChild(temp2);
                navigationInterfaceElem.AppendChild(temp);
            }
            if (HideAbandonAll)
            {
                XmlElement temp = doc.CreateElement(ManifestTags.HIDELMSUI, ManifestTags.ADLNAV);
                XmlText temp2 = doc.CreateTextNode(ManifestTags.HIDELMSUI_ABANDONALL);
                temp.AppendChild(temp2);
                navigationInterfaceElem.AppendChild(temp);
            }
            if (HideExitAll)
            {
                XmlElement temp = doc.CreateElement(ManifestTags.HIDELMSUI, ManifestTags.ADLNAV);
                XmlText temp2 = doc.CreateTextNode(ManifestTags.HIDELMSUI_EXITALL);
                temp.AppendChild(temp2);
                navigationInterfaceElem.AppendChild(temp);
            }
            if (HideSuspendAll)
            {
                XmlElement temp = doc.CreateElement(ManifestTags.HIDELMSUI, ManifestTags.ADLNAV);
                XmlText temp2 = doc.CreateTextNode(ManifestTags.HIDELMSUI_SUSPENDALL);
                temp.AppendChild(temp2);
                navigationInterfaceElem.AppendChild(temp);
            }

            presentationElem.AppendChild(navigationInterfaceElem);

            return presentationElem;
        }

        #region Public Properties
        /// <summary>
        /// Gets or sets the Identifier property.
        /// </summary>
        public string Identifier
        {
            // The accessors below store and return values without validation; checks and warnings
            // happen only in the parsing constructor.
            get { return identifier; }
            set { this.identifier = value; }
        }

        /// <summary>
        /// Gets or sets the Identifierref property.
        /// </summary>
        public string Identifierref
        {
            get { return this.identifierref; }
            set { this.identifierref = value; }
        }

        /// <summary>
        /// Gets or sets the ControlChoice property.
        /// </summary>
        public bool ControlChoice
        {
            get { return this.controlChoice; }
            set { this.controlChoice = value; }
        }

        /// <summary>
        /// Gets or sets the ControlChoiceExit property.
        /// </summary>
        public bool ControlChoiceExit
        {
            get { return this.controlChoiceExit; }
            set { this.controlChoiceExit = value; }
        }

        /// <summary>
        /// Gets or sets the ControlFlow property.
        /// </summary>
        public bool ControlFlow
        {
            get { return this.controlFlow; }
            set { this.controlFlow = value; }
        }

        /// <summary>
        /// Gets or sets the ControlForwardOnly property.
        /// </summary>
        public bool ControlForwardOnly
        {
            get { return this.controlForwardOnly; }
            set { this.controlForwardOnly = value; }
        }

        /// <summary>
        /// Gets or sets the UseCurrentAttemptObjectiveInformation property.
        /// </summary>
        public bool UseCurrentAttemptObjectiveInformation
        {
            get { return this.useCurrentAttemptObjectiveInformation; }
            set { this.useCurrentAttemptObjectiveInformation = value; }
        }

        /// <summary>
        /// Gets or sets the UseCurrentAttemptProgressInformation property.
        /// </summary>
        public bool UseCurrentAttemptProgressInformation
        {
            get { return this.useCurrentAttemptProgressInformation; }
            set { this.useCurrentAttemptProgressInformation = value; }
        }

        /// <summary>
        /// Gets or sets the ConstrainChoice property.
        /// </summary>
        public bool ConstrainChoice
        {
            get { return this.constrainChoice; }
            set { this.constrainChoice = value; }
        }

        /// <summary>
        /// Gets or sets the PreventActivation property.
        /// </summary>
        public bool PreventActivation
        {
            get { return this.preventActivation; }
            set { this.preventActivation = value; }
        }

        /// <summary>
        /// Gets or sets the PreConditionSequencingRules property.
        /// </summary>
        public SequencingRule[] PreConditionSequencingRules
        {
            // Setting a rule array replaces it outright; the Add helpers rely on this to swap in a
            // longer copy.
            get { return this.preConditionSequencingRules; }
            set { this.preConditionSequencingRules = value; }
        }

        /// <summary>
        /// Gets or sets the PostConditionSequencingRules property.
        /// </summary>
        public SequencingRule[] PostConditionSequencingRules
        {
            get { return this.postConditionSequencingRules; }
            set { this.postConditionSequencingRules = value; }
        }

        /// <summary>
        /// Gets or sets the ExitSequencingRules property.
        /// </summary>
        public SequencingRule[] ExitSequencingRules
        {
            get { return this.exitSequencingRules; }
            set { this.exitSequencingRules = value; }
        }

        /// <summary>
        /// Gets or sets the LimitConditionAttemptControl property.
        /// </summary>
        public bool LimitConditionAttemptControl
        {
            get { return this.limitConditionAttemptControl; }
            set { this.limitConditionAttemptControl = value; }
        }

        /// <summary>
        /// Gets or sets the LimitConditionAttemptLimit property.
        /// </summary>
        public PositiveInteger LimitConditionAttemptLimit
        {
            get { return this.limitConditionAttemptLimit; }
            set { this.limitConditionAttemptLimit = value; }
        }

        /// <summary>
        /// Gets or sets the LimitConditionAttemptAbsoluteDurationControl property.
        /// </summary>
        public bool LimitConditionAttemptAbsoluteDurationControl
        {
            get { return this.limitConditionAttemptAbsoluteDurationControl; }
            set { this.limitConditionAttemptAbsoluteDurationControl = value; }
        }

        /// <summary>
        /// Gets or sets the LimitConditionAttemptAbsoluteDurationLimit property.
        /// </summary>
        public string LimitConditionAttemptAbsoluteDurationLimit
        {
            get { return this.limitConditionAttemptAbsoluteDurationLimit; }
            set { this.limitConditionAttemptAbsoluteDurationLimit = value; }
        }

        /// <summary>
        /// Gets or sets the RollupRules property.
        /// </summary>
        public SequencingRollupRule[] RollupRules
        {
            get { return this.rollupRules; }
            set { this.rollupRules = value; }
        }

        /// <summary>
        /// Gets or sets the RollupObjectiveSatisfied property.
        /// </summary>
        public bool RollupObjectiveSatisfied
        {
            get { return this.rollupObjectiveSatisfied; }
            set { this.rollupObjectiveSatisfied = value; }
        }

        /// <summary>
        /// Gets or sets the RollupObjectiveMeasureWeight property.
        /// </summary>
        public double RollupObjectiveMeasureWeight
        {
            get { return this.rollupObjectiveMeasureWeight; }
            set { this.rollupObjectiveMeasureWeight = value; }
        }

        /// <summary>
        /// Gets or sets the RollupProgressCompletion property.
        /// </summary>
        public bool RollupProgressCompletion
        {
            get { return this.rollupProgressCompletion; }
            set { this.rollupProgressCompletion = value; }
        }

        /// <summary>
        /// Gets or sets the MeasureSatisfactionIfActive property.
        /// </summary>
        public bool MeasureSatisfactionIfActive
        {
            get { return this.measureSatisfactionIfActive; }
            set { this.measureSatisfactionIfActive = value; }
        }

        /// <summary>
        /// Gets or sets the RequiredForSatisfied property.
        /// </summary>
        public RequiredFor RequiredForSatisfied
        {
            get { return this.requiredForSatisfied; }
            set { this.requiredForSatisfied = value; }
        }

        /// <summary>
        /// Gets or sets the RequiredForNotSatisfied property.
        /// </summary>
        public RequiredFor RequiredForNotSatisfied
        {
            get { return this.requiredForNotSatisfied; }
            set { this.requiredForNotSatisfied = value; }
        }

        /// <summary>
        /// Gets or sets the RequiredForCompleted property.
        /// </summary>
        public RequiredFor RequiredForCompleted
        {
            get { return this.requiredForCompleted; }
            set { this.requiredForCompleted = value; }
        }

        /// <summary>
        /// Gets or sets the RequiredForIncomplete property.
        /// </summary>
        public RequiredFor RequiredForIncomplete
        {
            get { return this.requiredForIncomplete; }
            set { this.requiredForIncomplete = value; }
        }

        /// <summary>
        /// Gets or sets the PrimaryObjective property.
        /// </summary>
        public SequencingObjective PrimaryObjective
        {
            get { return this.primaryObjective; }
            set { this.primaryObjective = value; }
        }

        /// <summary>
        /// Gets or sets the Objectives property.
        /// </summary>
        public SequencingObjective[] Objectives
        {
            // Does not include the primary objective, which lives in PrimaryObjective.
            get { return this.objectives; }
            set { this.objectives = value; }
        }

        /// <summary>
        /// Gets or sets the SelectionTiming property.
        /// </summary>
        public Timing SelectionTiming
        {
            get { return this.selectionTiming; }
            set { this.selectionTiming = value; }
        }

        /// <summary>
        /// Gets or sets the SelectionCountStatus property.
        /// </summary>
        public bool SelectionCountStatus
        {
            get { return this.selectionCountStatus; }
            set { this.selectionCountStatus = value; }
        }

        /// <summary>
        /// Gets or sets the SelectionCount property.
        /// </summary>
        public PositiveInteger SelectionCount
        {
            get { return this.selectionCount; }
            set { this.selectionCount = value; }
        }

        /// <summary>
        /// Gets or sets the RandomizationTiming property.
        /// </summary>
        public Timing RandomizationTiming
        {
            get { return this.randomizationTiming; }
            set { this.randomizationTiming = value; }
        }

        /// <summary>
        /// Gets or sets the RandomizeChildren property.
        /// </summary>
        public bool RandomizeChildren
        {
            get { return this.randomizeChildren; }
            set { this.randomizeChildren = value; }
        }

        /// <summary>
        /// Gets or sets the Tracked property.
        /// </summary>
        public bool Tracked
        {
            get { return this.tracked; }
            set { this.tracked = value; }
        }

        /// <summary>
        /// Gets or sets the CompletionSetByContent property.
        /// </summary>
        public bool CompletionSetByContent
        {
            get { return this.completionSetByContent; }
            set { this.completionSetByContent = value; }
        }

        /// <summary>
        /// Gets or sets the ObjectiveSetByContent property.
        /// </summary>
        public bool ObjectiveSetByContent
        {
            get { return this.objectiveSetByContent; }
            set { this.objectiveSetByContent = value; }
        }

        /// <summary>
        /// Gets or sets the HidePrevious property.
        /// </summary>
        public bool HidePrevious
        {
            get { return this.hidePrevious; }
            set { this.hidePrevious = value; }
        }

        /// <summary>
        /// Gets or sets the HideContinue property.
        /// </summary>
        public bool HideContinue
        {
            get { return this.hideContinue; }
            set { this.hideContinue = value; }
        }

        /// <summary>
        /// Gets or sets the HideExit property.
        /// </summary>
        public bool HideExit
        {
            get { return this.hideExit; }
            set { this.hideExit = value; }
        }

        /// <summary>
        /// Gets or sets the HideAbandon property.
        /// </summary>
        public bool HideAbandon
        {
            get { return this.hideAbandon; }
            set { this.hideAbandon = value; }
        }

        /// <summary>
        /// Gets or sets the HideExitAll property.
        /// </summary>
        public bool HideExitAll
        {
            get { return this.hideExitAll; }
            set { this.hideExitAll = value; }
        }

        /// <summary>
        /// Gets or sets the HideAbandonAll property.
        /// </summary>
        public bool HideAbandonAll
        {
            get { return this.hideAbandonAll; }
            set { this.hideAbandonAll = value; }
        }

        /// <summary>
        /// Gets or sets the HideSuspendAll property.
        /// </summary>
        public bool HideSuspendAll
        {
            get { return this.hideSuspendAll; }
            set { this.hideSuspendAll = value; }
        }

        public string ScormObjectId 
        {
            get { return this.scormObjectId; } 
            set { this.scormObjectId = value; }
        }
        #endregion

        #region Convenience Methods
        /// <summary>
        /// Convenience method to add a sequencing objective
        /// </summary>
        /// <param name="objective"></param>
        public void AddObjective(SequencingObjective objective)
        {
            // Appends a non-primary objective through a new array. No ID, duplicate-write or
            // primary check happens here, unlike the parser, which drops objectives with empty
            // IDs.
            ArrayList tempObjectives = new ArrayList(Objectives);
            tempObjectives.Add(objective);
            Objectives = tempObjectives.ToArray(typeof(SequencingObjective)) as SequencingObjective[];
        }

        /// <summary>
        /// Convenience method to add a rollup rule
        /// </summary>
        /// <param name="rule"></param>
        public void AddRollupRule(SequencingRollupRule rule)
        {
            // Appends a rollup rule the same way. Unlike parsing, this makes no Rollup call and no
            // leaf-node check.
            ArrayList tempRules = new ArrayList(RollupRules);
            tempRules.Add(rule);
            RollupRules = tempRules.ToArray(typeof(SequencingRollupRule)) as SequencingRollupRule[];
        }
        #endregion
	}
}
