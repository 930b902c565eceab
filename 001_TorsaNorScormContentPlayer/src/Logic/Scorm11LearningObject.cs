/*
 * Turns a SCORM 1.1 "sco" or "block" element into a tree of learning objects. The constructor
 * first follows alias chains to the element that holds the real content. It then copies
 * identifiers, title, description, prerequisites, time limits, launch data and mastery score into
 * inherited properties, and finally recurses into each child sco or block. Problems in optional
 * content become parser warnings on the object. Rollup lifts the warning state of external
 * metadata and of every child into this object, so the root reflects its whole subtree.
 */
#region

using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Util;
using static TorsaNor.ScormContentPlayer.Logic.Integration;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public class Scorm11LearningObject : LearningObject
    {
        public Scorm11LearningObject()
        {
        }

        /// <summary>
        /// Missing optional elements leave their properties unset and add a parser warning; only a
        /// wrong element name, a dangling alias target or an alias cycle throws.
        /// </summary>
        public Scorm11LearningObject(XmlElement elLearningObject, string baseLocation)
        {
            //The name of this element should be either "block" or "sco"
            if (elLearningObject.Name != "sco" && elLearningObject.Name != "block")
            {
                throw
                    new ScormContentPlayerApplicationException(
                        "The constructor for the Scorm11LearningObject class only accepts 'sco' and 'block' elements.");
            }

            //Set the Learning Object's type
            Type = new ScormType(elLearningObject.Name);

            //Check to see if this is an alias, and if it is repeatedly get the alias's target.
            var fIsAlias = false;
            // Type was already taken from the original element's name, so an alias keeps its own
            // sco or block type even after resolution moves on to its target.
            var alVisitedAliases = new ArrayList();

            // Aliases can chain, so resolution repeats until the current element has no alias with
            // a target. An element reached a second time means an alias cycle, which throws.
            do
            {
                // Example: sco A aliases B, and B aliases A. A and B are recorded, resolution
                // returns to A, and this check throws.
                if (alVisitedAliases.Contains(elLearningObject))
                {
                    throw new ManifestFormatException("Found a cycle of SCO or Block Aliases.");
                }
                alVisitedAliases.Add(elLearningObject);
                // The flag is reset on each pass, so the loop ends at the first element with no
                // alias that carries a targetID.
                fIsAlias = false;

                //Check first to see if it is an SCO alias
                if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "scoAlias").Count > 0)
                {
                    var elScoAlias = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "scoAlias")[0];
                    if (elScoAlias.HasAttribute("targetID"))
                    {
                        fIsAlias = true;
                        // The lookup is given the whole owning document, the required element name
                        // and the target id; a null result throws below.
                        elLearningObject = XmlFunctions.FindNodeWithSpecificNameAndAttribute(elLearningObject.OwnerDocument, "sco", "id",
                            elScoAlias.GetAttribute("targetID"));
                        if (elLearningObject == null)
                        {
                            throw new ManifestFormatException("Found a SCO Alias that references a non-existent target (" +
                                                              elScoAlias.GetAttribute("targetID") + ").");
                        }
                    }
                    else
                    {
                        // The flag stays false here, so unless a block alias follows, the element
                        // carrying this alias is parsed as it stands.
                        AddParserWarning(Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScoAliasNoTargetIdError)));
                    }
                }

                //Then check to see if it is a block Alias
                if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "blockAlias").Count > 0)
                {
                    var elBlockAlias =
                        (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "blockAlias")[0];
                    if (elBlockAlias.HasAttribute("targetID"))
                    {
                        fIsAlias = true;
                        elLearningObject = XmlFunctions.FindNodeWithSpecificNameAndAttribute(elLearningObject.OwnerDocument, "block", "id",
                            elBlockAlias.GetAttribute("targetID"));
                        if (elLearningObject == null)
                        {
                            throw new ManifestFormatException("Found a Block Alias that references a non-existent target (" +
                                                              elBlockAlias.GetAttribute("targetID") + ").");
                        }
                    }
                    else
                    {
                        AddParserWarning(Implementation.GetString(ImportHelper.GetError(ErrorCodes.BlockAliasNoTargetIdError)));
                    }
                }
            } while (fIsAlias);

            //Get this SCO's Identifier (or the Alias that might have lead to this node
            if (elLearningObject.HasAttribute("id"))
            {
                // Both identifiers come from the resolved element, so an alias reports its
                // target's id. ResourceIdentifier can be replaced later by a developer label.
                ItemIdentifier = elLearningObject.GetAttribute("id");
                ResourceIdentifier = elLearningObject.GetAttribute("id");
            }
            else
            {
                // Without an id, both identifiers stay unset and parsing continues.
                AddParserWarning(Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScoOrBlockMissingIdError)));
            }

            //Create a new Metadata object based on the external metadata reference (if any)
            if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "externalMetadata").Count > 0)
            {
                // The metadata location is resolved against baseLocation, the package folder
                // passed in by the caller.
                MetaData =
                    new Scorm11MetaData(
                        (XmlElement)
                            XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "externalMetadata")[0], baseLocation);
                //Take the WarningsOccured flag from the newly created Metadata object, and roll it up into this one
                Rollup(MetaData);
            }

            XmlElement elIdentification, elTitle, elLabels, elDescription;

            //Process the Identification Element
            if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "identification").Count > 0)
            {
                elIdentification = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "identification")[0];

                //Get the Title
                if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elIdentification, "title").Count > 0)
                {
                    elTitle = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elIdentification, "title")[0];
                    // Only the first title child is used, trimmed of surrounding whitespace.
                    Title = elTitle.InnerText.Trim();
                }
                else
                {
                    AddParserWarning(Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScoOrBlockMissingTitleError)));
                }

                //Get All Descriptions and create a Metadata object
                if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elIdentification, "description").Count > 0)
                {
                    // Only the first description is read, and it becomes a new instance added to
                    // MetaData.
                    var mdiDescription = new MetaDataInstance();

                    elDescription = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elIdentification, "description")[0];
                    mdiDescription.Description = new LangString(elDescription);
                    MetaData.AddMetadataInstance(mdiDescription);
                }
                if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elIdentification, "labels").Count > 0)
                {
                    elLabels = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elIdentification, "labels")[0];
                    if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elLabels, "developer").Count > 0)
                    {
                        var eDeveloper = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elLabels, "developer")[0];
                        // This runs after the id attribute was copied, so a developer label
                        // overrides ResourceIdentifier while ItemIdentifier keeps the id.
                        ResourceIdentifier = eDeveloper.InnerText.Trim();
                    }
                }
            }
            else
            {
                AddParserWarning(Implementation.GetString(ImportHelper.GetError(ErrorCodes.ScoOrBlockMissingIdError)));
            }

            XmlElement elPrerequisites;
            //Prerequisites
            if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "prerequisites").Count > 0)
            {
                elPrerequisites = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "prerequisites")[0];
                // Stored as trimmed raw text; nothing is parsed here.
                Prerequisites = elPrerequisites.InnerText.Trim();
            }

            XmlElement elTimeLimit, elMaxTimeAllowed, elTimeLimitAction;

            //Time Limit Element
            if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "timeLimit").Count > 0)
            {
                // Each of the two timeLimit children is optional, and an absent one is skipped
                // without a warning.
                elTimeLimit = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "timeLimit")[0];

                //Max Time Allowed Element
                if (XmlFunctions.GetImmediateChildrenByName(elTimeLimit, "maxTimeAllowed").Count > 0)
                {
                    elMaxTimeAllowed = (XmlElement) XmlFunctions.GetImmediateChildrenByName(elTimeLimit, "maxTimeAllowed")[0];
                    // Only a ManifestFormatException is turned into a warning, which leaves
                    // MaxTimeAllowed unset; any other exception type leaves the constructor.
                    try
                    {
                        MaxTimeAllowed = new ScormTimeSpan(elMaxTimeAllowed.InnerText.Trim());
                    }
                    catch (ManifestFormatException mfe)
                    {
                        AddParserWarning(Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Max Time Allowed",
                            mfe.Message));
                    }
                }
                //Time Limit Action
                if (XmlFunctions.GetImmediateChildrenByName(elTimeLimit, "timeLimitAction").Count > 0)
                {
                    elTimeLimitAction = (XmlElement) XmlFunctions.GetImmediateChildrenByName(elTimeLimit, "timeLimitAction")[0];
                    try
                    {
                        // As above, a rejected action leaves TimeLimitAction unset and adds a
                        // warning.
                        TimeLimitAction = new TimeLimitAction(elTimeLimitAction.InnerText.Trim());
                    }
                    catch (ManifestFormatException mfe)
                    {
                        AddParserWarning(Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Time Limit Action",
                            mfe.Message));
                    }
                }
            }

            XmlElement elLaunch, elLocation, elParameterString, elDataFromLMS;

            //Launch Element
            if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "launch").Count > 0)
            {
                // A missing launch element gives no warning at all. Inside it, only a missing
                // location warns, while parameterString and dataFromLMS are optional; each value
                // comes from the first matching child, trimmed.
                elLaunch = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "launch")[0];

                //get Href/Location
                if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elLaunch, "location").Count > 0)
                {
                    elLocation = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elLaunch, "location")[0];
                    Href = elLocation.InnerText.Trim();
                }
                else
                {
                    AddParserWarning(Implementation.GetString(ImportHelper.GetError(ErrorCodes.Scorm11LaunchElementMissingLocationError)));
                }

                //Parameter String
                if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elLaunch, "parameterString").Count > 0)
                {
                    elParameterString = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elLaunch, "parameterString")[0];
                    Parameters = elParameterString.InnerText.Trim();
                }

                //Data From Lms
                if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elLaunch, "dataFromLMS").Count > 0)
                {
                    elDataFromLMS = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elLaunch, "dataFromLMS")[0];
                    DataFromLms = elDataFromLMS.InnerText.Trim();
                }
            }

            //masteryScore Element
            if (XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "masteryScore").Count > 0)
            {
                XmlElement elMasteryScore = (XmlElement) XmlFunctions.GetImmediateChildrenByName((XmlNode) elLearningObject, "masteryScore")[0];
                // Validity is checked before parsing, so a bad value becomes a warning instead of
                // an exception. A fresh NumberFormatInfo uses '.' as the decimal separator
                // whatever the current culture, so "0.8" parses as 0.8.
                if (ParserUtil.IsValidDouble(elMasteryScore.InnerText.Trim(), NumberStyles.Any, new NumberFormatInfo()))
                {
                    MasteryScore = Double.Parse(elMasteryScore.InnerText.Trim(), NumberStyles.Any, new NumberFormatInfo());
                }
                else
                {
                    // The warning quotes the untrimmed text.
                    AddParserWarning(Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidDoubleError), "Mastery Score",
                        elMasteryScore.InnerText));
                }
            }

            //Child Block/SCO Element(s)
            Scorm11LearningObject loChild;
            // Children are read from the resolved element, so an alias takes on its target's
            // children. Each sco or block child recurses through this constructor, including its
            // own alias resolution, and its warnings roll up before it is stored. Other elements
            // and non-element nodes are skipped.
            var alDummy = new ArrayList();
            foreach (XmlNode xnChild in elLearningObject.ChildNodes)
            {
                if (xnChild is XmlElement)
                {
                    if (xnChild.Name == "sco" || xnChild.Name == "block")
                    {
                        loChild = new Scorm11LearningObject(xnChild as XmlElement, baseLocation);
                        Rollup(loChild);
                        alDummy.Add(loChild);
                    }
                }
            }
            // Order follows the document, and with no sco or block children the array is empty.
            Children = (Scorm11LearningObject[]) alDummy.ToArray(typeof (Scorm11LearningObject));
        }
    }
}
