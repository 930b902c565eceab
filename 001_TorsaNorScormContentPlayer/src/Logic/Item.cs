/*
 * Parses a SCORM manifest organization or item element into a tree of Item objects, with
 * RelationResource reading an identifier and description pair from another element. The Item
 * constructor reads attributes and child elements in a fixed order and validates each one.
 * Recoverable problems become parser warnings and leave the field at its default, while a wrong
 * element name or overlong parameters throw. Nested item elements are parsed recursively, each
 * with the same manifest and referencable sequencing data. Steps that depend on the children (the
 * title fallback, the leaf or cluster sequencing origin, the empty-item check) run after the
 * children exist. SCO status comes from the manifest's resources and decides whether time limit
 * action and data from LMS are accepted.
 */
using System;
using System.Xml;
using System.Collections;
using TorsaNor.ScormContentPlayer.Logic.Helpers;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// One node of an organization tree: either the organization root or an item, holding its
    /// parsed settings and its child items.
    /// </summary>
    [Serializable]
    public class Item : ScormContentPlayerObject
    {
        /// <summary>
        /// Set only from the completedByMeasure attribute of a completionThreshold child; otherwise
        /// it stays false.
        /// </summary>
        private bool completedByMeasure;
    	private string identifier = "";
        private string identifierref = "";
	    /// <summary>
	    /// Both global-to-system flags default to true, so an absent, empty or invalid attribute
	    /// leaves them true.
	    /// </summary>
	    private bool objectivesGlobalToSystem = true;
	    private bool sharedDataGlobalToSystem = true;
        private bool visible = true;
        private string parameters = "";
        private string title = "";
	    /// <summary>
	    /// Holds a ScormTimeSpan built from Int64.MinValue until a maxtimeallowed child parses
	    /// successfully.
	    /// </summary>
	    private ScormTimeSpan maxTimeAllowed = new ScormTimeSpan(Int64.MinValue);
	    /// <summary>
	    /// Stays Undefined unless the item is a SCO and its timelimitaction text parses.
	    /// </summary>
	    private TimeLimitAction timeLimitAction = new TimeLimitAction(TimeLimitActionValue.Undefined);
        private string dataFromLms = "";
        /// <summary>
        /// This literal equals double.MinValue; completionThreshold keeps it unless a
        /// completionThreshold child is present.
        /// </summary>
        private double completionThreshold = -1.7976931348623157e+308;
        /// <summary>
        /// Defaults to 1 and changes only when completionThreshold carries a progressWeight
        /// attribute.
        /// </summary>
        private double completionProgressWeight = 1;
        /// <summary>
        /// Keeps the lowest double value unless a masteryscore child holds a valid number.
        /// </summary>
        private double masteryScore = -1.7976931348623157e+308;
        private string prerequisites = "";

        public ScormMetaData MetaData = new ScormMetaData();
        public SequencingData SequencingData = new SequencingData();
        /// <summary>
        /// Starts as an empty array; AddSharedDataMap replaces it with a longer array for each map.
        /// </summary>
        public SharedDataMap[] SharedDataMaps = new SharedDataMap[]{};
        
        /// <summary>
        /// Child Item objects in document order; outside code sees them only through the Children
        /// copy.
        /// </summary>
        private ArrayList children = new ArrayList();

        /// <summary>
        /// Leaves every field at its declared default; no manifest is read.
        /// </summary>
        public Item()
        {
        }

        /// <summary>
        /// Parses elItem and, recursively, all its nested items. Warnings go through
        /// AddParserWarning and parsed parts are passed to Rollup, both inherited from the base
        /// class.
        /// </summary>
        public Item(XmlElement elItem, string manifestFilePath, SortedList ReferencableSequencingData,
                    ScormManifest manifest)
        {
            // Recorded first because the post-condition rule check at the end applies only to the
            // organization root.
            bool rootOrg = elItem.LocalName == "organization";

            // Any element other than organization or item is rejected before anything is read.
            if (elItem.LocalName != "organization" && elItem.LocalName != "item")
            {
                throw new ScormContentPlayerApplicationException("The item constructor can only accept organization and item nodes.");
            }

            // Missing identifier or identifierref attributes leave the fields as empty strings,
            // which later checks rely on.
            if (elItem.HasAttribute("identifier"))
            {
                Identifier = XmlFunctions.GetIdentifierStringAttribute(elItem, "identifier");
            }

            if (elItem.HasAttribute("identifierref"))
            {
                Identifierref = XmlFunctions.GetIdentifierStringAttribute(elItem, "identifierref");
            }

            bool isSco = false;

            // isSco is true only when identifierref names a key in manifest.resources whose
            // resource has ScormType SCO. An unknown reference or an asset resource leaves it
            // false. For example, identifierref "R1" pointing to a SCO resource makes time limit
            // action and data from LMS acceptable below.
            if (!string.IsNullOrEmpty(Identifierref))
            {
                if (manifest.resources.ContainsKey(Identifierref))
                {
                    if (((Resource)manifest.resources[Identifierref]).ScormType.Value == ScormTypeValue.SCO)
                    {
                        isSco = true;
                    }
                }
            }

            // test the attributes
            string objectivesGlobalToSystemAttributeValue = "";
            // The prefixed attribute name is checked first, so when both forms are present the
            // prefixed one wins. A value that collapses to empty skips conversion and leaves the
            // default.
            if (elItem.HasAttribute("adlseq:objectivesGlobalToSystem"))
            {
                objectivesGlobalToSystemAttributeValue = XmlFunctions.GetCollapsableStringAttribute(elItem, "adlseq:objectivesGlobalToSystem");
            }
            else if (elItem.HasAttribute("objectivesGlobalToSystem"))
            {
                objectivesGlobalToSystemAttributeValue = XmlFunctions.GetCollapsableStringAttribute(elItem, "objectivesGlobalToSystem");
            }
            if (objectivesGlobalToSystemAttributeValue.Length > 0)
            {
                try
                {
                    ObjectivesGlobalToSystem = CommonFunctions.ConvertStringToBoolean(objectivesGlobalToSystemAttributeValue);
                }
                catch (ScormContentPlayerApplicationException)
                {
                    // A value that ConvertStringToBoolean rejects only adds a warning; the flag
                    // keeps true.
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ObjectivesGlobalToSystemInvalidBooleanError)) );
                }
            }

            string sharedDataGlobalToSystemAttributeValue = "";
            if (elItem.HasAttribute("adlcp:sharedDataGlobalToSystem"))
            {
                sharedDataGlobalToSystemAttributeValue = XmlFunctions.GetCollapsableStringAttribute(elItem, "adlcp:sharedDataGlobalToSystem");
            }
            else if (elItem.HasAttribute("sharedDataGlobalToSystem"))
            {
                sharedDataGlobalToSystemAttributeValue = XmlFunctions.GetCollapsableStringAttribute(elItem, "sharedDataGlobalToSystem");
            }
            if (sharedDataGlobalToSystemAttributeValue.Length > 0)
            {
                try
                {
                    // Same fallback order and failure handling as objectivesGlobalToSystem.
                    SharedDataGlobalToSystem = CommonFunctions.ConvertStringToBoolean(sharedDataGlobalToSystemAttributeValue);
                }
                catch (ScormContentPlayerApplicationException)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SharedDataGlobalToSystemInvalidBooleanError)) );
                }
            }

            if (elItem.HasAttribute("isvisible"))
            {
                try
                {
                    // An unconvertible isvisible value becomes a warning and the item stays
                    // visible.
                    Visible = CommonFunctions.ConvertStringToBoolean(XmlFunctions.GetCollapsableStringAttribute(elItem, "isvisible"));
                }
                catch (ScormContentPlayerApplicationException)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.IsVisibleInvalidBooleanError)) );
                }
            }

            if (elItem.HasAttribute("parameters"))
            {
                // Stored without collapsing or trimming. Anything over 1000 characters throws, and
                // since the recursive child construction catches nothing, the whole tree parse
                // stops. For example, 1001 characters aborts, and 1000 is kept.
                Parameters = elItem.GetAttribute("parameters");

                if (Parameters.Length > 1000)
                {
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The parameters for item with identifier '{0}' exceeded the maximum length of 1000 characters. Unable to continue parsing because truncating parameters may cause fatal content errors.", new object[] {identifier}));
                }
            }

            bool isTitleInvalid = false;
            // Only the first title child counts. Its trimmed text is cut to 200 characters with a
            // warning. An empty or missing title is only flagged here and resolved after the
            // children are parsed.
            if (XmlFunctions.GetImmediateChildrenByName(elItem, "title").Count > 0)
            {
                XmlElement el = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elItem, "title")[0];
                Title = el.InnerText.Trim();
                if (Title.Length > 200)
                {
                    Title = Title.Substring(0, 200);
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.DesTitleExceedsMaximumLength), new object[] {identifier}) );
                }
                else if (Title.Length == 0)
                {
                    isTitleInvalid = true;
                }
            }
            else
            {
                isTitleInvalid = true;
            }


            XmlElement maxTimeAllowedEl = null;
            if (XmlFunctions.GetImmediateChildrenByName(elItem, "maxtimeallowed").Count > 0)
            {
                maxTimeAllowedEl = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elItem, "maxtimeallowed")[0];
            }
            if (maxTimeAllowedEl != null)
            {
                try
                {
                    // Only the first maxtimeallowed child is read; a ManifestFormatException
                    // becomes a warning and the default span is kept.
                    MaxTimeAllowed = new ScormTimeSpan(maxTimeAllowedEl.InnerText.Trim());
                }
                catch (ManifestFormatException exc)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), new object[] {"Max Time Allowed", exc.Message}) );
                }
            }


			// Both spellings are accepted, and the lowercase one is preferred when both occur.
			XmlElement timelimitactionEl = null;
			if (XmlFunctions.GetImmediateChildrenByName(elItem, "timelimitaction").Count > 0)
			{
				timelimitactionEl = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elItem, "timelimitaction")[0];
			}
			else if (XmlFunctions.GetImmediateChildrenByName(elItem, "timeLimitAction").Count > 0)
			{
				timelimitactionEl = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elItem, "timeLimitAction")[0];
			}
			if (timelimitactionEl != null)
			{
			    // Only a SCO may set this. On any other item a NonScoNotAllowedError warning is
			    // added and the value stays Undefined.
			    if (isSco)
			    {
			        try
			        {
			            TimeLimitAction = new TimeLimitAction(timelimitactionEl.InnerText.Trim());
			        }
			        catch (ManifestFormatException exc)
			        {
			            AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), new object[] {"Time Limit Action", exc.Message}) );
			        }
			    }
			    else
			    {
			        AddParserWarning(
			            Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.NonScoNotAllowedError),
			                "Time Limit Action", "timeLimitAction", identifier));
			    }
            }


			// Same two spellings and the same SCO-only rule as timelimitaction; the trimmed text
			// is stored as is.
			XmlElement datafromlmsEl = null;
            if (XmlFunctions.GetImmediateChildrenByName(elItem, "datafromlms").Count > 0)
            {
                datafromlmsEl = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elItem, "datafromlms")[0];
            }
		    else if (XmlFunctions.GetImmediateChildrenByName(elItem, "dataFromLMS").Count > 0)
		    {
                datafromlmsEl = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elItem, "dataFromLMS")[0];
		    }
			if (datafromlmsEl != null)
			{
                if (isSco)
                {
                    DataFromLms = datafromlmsEl.InnerText.Trim();
                } else
                {
			        AddParserWarning(
			            Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.NonScoNotAllowedError),
			                "Data From LMS", "dataFromLms", identifier));

                }
			}


			XmlElement completionThresholdEl = null;
			if (XmlFunctions.GetImmediateChildrenByName(elItem, "completionThreshold").Count > 0)
			{
				completionThresholdEl = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elItem, "completionThreshold")[0];
			}
			if (completionThresholdEl != null)
			{
                // An empty or absent completedByMeasure attribute leaves the flag false; an
                // unconvertible value warns.
                if (!string.IsNullOrEmpty(completionThresholdEl.GetAttribute("completedByMeasure")))
                {
                    try
                    {
                        CompletedByMeasure = CommonFunctions.ConvertStringToBoolean(completionThresholdEl.GetAttribute("completedByMeasure"));
                    }
                    catch (ScormContentPlayerApplicationException)
                    {
                        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.CompletedByMeasureInvalidBooleanError)) );
                    }
                }
                // The new NumberFormatInfo is culture-independent, so "0.75" parses as 0.75
                // whatever the machine culture is. Without minProgressMeasure, the mere presence
                // of the element sets the threshold to 1.
                if (!string.IsNullOrEmpty(completionThresholdEl.GetAttribute("minProgressMeasure")))
                {
					CompletionThreshold = double.Parse(completionThresholdEl.GetAttribute("minProgressMeasure").Trim(), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
                }
                else
                {
                    CompletionThreshold = 1;
                }
                if (!string.IsNullOrEmpty(completionThresholdEl.GetAttribute("progressWeight")))
                {
					CompletionProgressWeight = double.Parse(completionThresholdEl.GetAttribute("progressWeight").Trim(), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
                }
                // Element text is used as the threshold only when the element has no attributes at
                // all. For example, a completionThreshold element whose text is 0.8 replaces the 1
                // set above with 0.8. Text combined with any attribute is ignored with a warning.
                if (!string.IsNullOrEmpty(completionThresholdEl.InnerText.Trim()))
                {
                    if (!completionThresholdEl.HasAttributes)
                    {
						// IsValidDouble is checked first, so bad text warns instead of letting
						// double.Parse throw.
						if (Util.ParserUtil.IsValidDouble(completionThresholdEl.InnerText.Trim(), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo()))
                        {
							CompletionThreshold = double.Parse(completionThresholdEl.InnerText.Trim(), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
                        }
                        else
                        {
                            AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidDoubleError), new object[] {"Completion Threshold", (string)completionThresholdEl.InnerText}) );
                        }
                    }
                    else
                    {
                        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.CompletionThresholdElementAndAttributeValuesError), new object[] {"completionThreshold", (string)completionThresholdEl.InnerText}) );
                    }
                }
			}


			XmlElement masteryscoreEl = null;
			if (XmlFunctions.GetImmediateChildrenByName(elItem, "masteryscore").Count > 0)
			{
				masteryscoreEl = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elItem, "masteryscore")[0];
			}
            if (masteryscoreEl != null)
            {
                // Validated before parsing; invalid text warns and the mastery score keeps the
                // lowest double value.
                if (Util.ParserUtil.IsValidDouble(masteryscoreEl.InnerText.Trim(), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo()))
                {
                    MasteryScore = double.Parse(masteryscoreEl.InnerText.Trim(), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
                }
                else
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidDoubleError), new object[] {"Mastery Score", (string)masteryscoreEl.InnerText}) );
                }
            }


			XmlElement prerequisitesEl = null;
			if (XmlFunctions.GetImmediateChildrenByName(elItem, "prerequisites").Count > 0)
			{
				prerequisitesEl = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elItem, "prerequisites")[0];
			}
			if (prerequisitesEl != null)
			{
				// Text up to 200 characters after trimming is kept; longer text adds a warning and
				// prerequisites stay empty.
				if (prerequisitesEl.InnerText.Trim().Length <= 200)
				{
					Prerequisites = prerequisitesEl.InnerText.Trim();
				}
				else
				{
					AddParserWarning( Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScormItemIdentifierExceedsMaxLengthError), new object[] {identifier}) );
				}
			}


            // Item metadata is parsed only when the integration enables the item metadata level;
            // otherwise MetaData stays the empty default.
            if (Integration.Implementation.IsManifestMetaDataParsingLevelEnabled(MetaDataLevelValue.ITEM))
            {
                if (XmlFunctions.GetImmediateChildrenByName(elItem, "metadata").Count > 0)
                {
                    MetaData = new ScormMetaData((XmlElement)XmlFunctions.GetImmediateChildrenByName(elItem, "metadata")[0], manifestFilePath, manifest.ManifestUrlParameters);
                    Rollup(MetaData, "Item '" + identifier + "'");
                }
            }

            // Each element child named map under the first data child becomes a SharedDataMap,
            // appended in document order; other node types are skipped.
            XmlElement elSharedDataMaps = XmlFunctions.GetImmediateChildByName(elItem, "data");
            if (elSharedDataMaps != null)
            {
                ArrayList maps = XmlFunctions.GetImmediateChildrenByName(elSharedDataMaps, "map");
                foreach (XmlNode xn in maps)
                {
                    if (xn.NodeType == XmlNodeType.Element)
                    {
                        AddSharedDataMap(new SharedDataMap((XmlElement)xn));
                     }
                }
            }


			// Each nested item is built by this same constructor before it is added, so the whole
			// subtree exists before the parent's checks below run. Every child is passed to
			// Rollup.
			if (XmlFunctions.GetImmediateChildrenByName(elItem, "item").Count > 0)
			{
				ArrayList subItems = XmlFunctions.GetImmediateChildrenByName(elItem, "item");
				foreach (XmlElement subitem in subItems)
				{
				    Item child = new Item(subitem, manifestFilePath, ReferencableSequencingData, manifest);
                    children.Add(child);
                    Rollup(child);
				}
			}

            // Runs after the children are parsed so that a missing title can be taken from an only
            // child. For example, an untitled item with one child titled "Intro" becomes "Intro".
            // With zero or several children, or an empty child title, it gets the localized "No
            // title". The warning is added in every case.
            if (isTitleInvalid)
            {
                if ((children.Count == 1) && ((Item)(children[0])).Title != null && !((Item)(children[0])).Title.Equals(""))
                {
                    Title = ((Item)(children[0])).Title;
                }
                else
                {
                    Title = Integration.Implementation.GetString("No title");
                }
                AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ItemMissingTitleError), new object[]{identifier}) );
            }


            // Only the first sequencing and first presentation children are used; either one alone
            // is enough to build SequencingData.
            XmlElement sequencingEl = null;
			if (XmlFunctions.GetImmediateChildrenByName(elItem, "sequencing").Count > 0)
			{
				sequencingEl = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elItem, "sequencing")[0];
			}
            XmlElement presentationEl = null;
            if (XmlFunctions.GetImmediateChildrenByName(elItem, "presentation").Count > 0)
            {
                presentationEl = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elItem, "presentation")[0];
            }
            if ((sequencingEl != null) || (presentationEl != null))
            {
                if (sequencingEl != null )
                {
                    // An ID attribute is checked before id. A non-empty value only adds a warning
                    // naming the item and the value, and sequencing is still parsed.
                    if ( !string.IsNullOrEmpty(sequencingEl.GetAttribute("ID")) || !string.IsNullOrEmpty(sequencingEl.GetAttribute("id")))
                    {
                        string idAttrValue = sequencingEl.GetAttribute("ID");
                        if (string.IsNullOrEmpty(idAttrValue))
                        {
                            idAttrValue = sequencingEl.GetAttribute("id");
                        }
                        if (!string.IsNullOrEmpty(idAttrValue))
                        {
                            AddParserWarning(
                                Integration.Implementation.GetString(ImportHelper.GetError(
                                                     ErrorCodes.IdAttributeIsInvalidOnSequencingError), identifier,
                                                 idAttrValue));
                        }
                    }
                  
                }
				// A childless item gets LEAF_NODE origin and any other gets CLUSTER_NODE, which is
				// why this step must follow child parsing.
				if (children.Count == 0)
				{
				    SequencingData = new SequencingData(sequencingEl, presentationEl, ReferencableSequencingData, SequencingDataOrigin.LEAF_NODE);
				}
				else
				{
					SequencingData = new SequencingData(sequencingEl, presentationEl, ReferencableSequencingData, SequencingDataOrigin.CLUSTER_NODE);
				}
                Rollup(SequencingData, "Item '" + identifier + "'");
            }

            // A presentation element on an item with no identifierref adds a warning, after
            // sequencing has already been built from it.
            if ((presentationEl != null) && (Identifierref.Length == 0))
            {
                AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ItemCannotContainPresentationElement), new string[] {}) );
            }

            // On the organization root, each post-condition rule whose action is previous or exit
            // parent adds one warning. Without a sequencing element, this iterates the default
            // SequencingData's rules.
            if (rootOrg)
            {
                foreach (SequencingRule rule in SequencingData.PostConditionSequencingRules)
                {
                    if (rule.Action.Value == SequencingActionValue.PREVIOUS)
                    {
                        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidPostConditionActionError),
                            "previous"));
                    }
                    if (rule.Action.Value == SequencingActionValue.EXIT_PARENT)
                    {
                        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidPostConditionActionError),
                            "exit parent"));
                    }
                }
            }
            // An item with neither an identifierref nor children adds a warning but is still kept
            // in the tree.
            if (Identifierref.Length == 0 && children.Count == 0)
            {
                AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ItemWithNoIdentifierRefOrChildrenError)) );
            }

        }
        /// <summary>
        /// Copies the current array into an ArrayList, appends, and assigns a new array. Callers
        /// holding the old SharedDataMaps array do not see the addition. Each call costs time
        /// proportional to the number of maps.
        /// </summary>
        public void AddSharedDataMap(SharedDataMap map)
        {
            ArrayList maps = new ArrayList(SharedDataMaps);
            maps.Add(map);
            SharedDataMaps = (SharedDataMap[])(maps.ToArray(typeof(SharedDataMap)));
        }
        public string Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                identifier = value;
            }
        }
        public string Identifierref
        {
            get
            {
                return identifierref;
            }
            set
            {
                identifierref = value;
            }
        }
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        public bool ObjectivesGlobalToSystem
        {
            get
            {
                return objectivesGlobalToSystem;
            }
            set
            {
                objectivesGlobalToSystem = value;
            }
        }
        public bool SharedDataGlobalToSystem
        {
            get
            {
                return sharedDataGlobalToSystem;
            }
            set
            {
                sharedDataGlobalToSystem = value;
            }
        }
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }
        public string Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
            }
        }
        public ScormTimeSpan MaxTimeAllowed
        {
            get
            {
                return maxTimeAllowed;
            }
            set
            {
                maxTimeAllowed = value;
            }
        }
        public TimeLimitAction TimeLimitAction
        {
            get
            {
                return timeLimitAction;
            }
            set
            {
                timeLimitAction = value;
            }
        }
        public string DataFromLms
        {
            get
            {
                return dataFromLms;
            }
            set
            {
                dataFromLms = value;
            }
        }
        public bool CompletedByMeasure
        {
            get
            {
                return completedByMeasure;
            }
            set
            {
                completedByMeasure = value;
            }
        }
        public double CompletionThreshold
        {
            get
            {
                return completionThreshold;
            }
            set
            {
                completionThreshold = value;
            }
        }
        public double CompletionProgressWeight
        {
            get
            {
                return completionProgressWeight;
            }
            set
            {
                completionProgressWeight = value;
            }
        }
        public double MasteryScore
        {
            get
            {
                return masteryScore;
            }
            set
            {
                masteryScore = value;
            }
        }
        public string Prerequisites
        {
            get
            {
                return prerequisites;
            }
            set
            {
                prerequisites = value;
            }
        }
        /// <summary>
        /// Builds a new array on every call, so changing the returned array does not change the
        /// item's children, though the Item objects themselves are shared.
        /// </summary>
        public Item[] Children
        {
            get
            {
                return (Item[])(children.ToArray(typeof(Item)));
            }
        }

    }

    /// <summary>
    /// Reads an identifier and a description from the first identifier and description children of
    /// an element.
    /// </summary>
    [Serializable]
    public class RelationResource
    {
        /// <summary>
        /// Both start as empty instances, so a missing child leaves a non-null default instead of
        /// null.
        /// </summary>
        private CatalogEntry identifier = new CatalogEntry();
        private LangString description = new LangString();

        /// <summary>
        /// Keeps the empty CatalogEntry and LangString defaults.
        /// </summary>
        public RelationResource()
        {
        }

        public RelationResource(XmlElement elResource)
        {
            // Only the first identifier child is used; extra identifier children are ignored.
            if (XmlFunctions.GetImmediateChildrenByName(elResource, "identifier").Count > 0)
            {
                XmlElement el = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elResource, "identifier")[0];
                identifier = new CatalogEntry(el);
            }

            // As with identifier, only the first description child becomes the LangString.
            if (XmlFunctions.GetImmediateChildrenByName(elResource, "description").Count > 0)
            {
                XmlElement el = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elResource, "description")[0];
                description = new LangString(el);
            }

        }

        public CatalogEntry Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                identifier = value;
            }
        }
        public LangString Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
    }
}
