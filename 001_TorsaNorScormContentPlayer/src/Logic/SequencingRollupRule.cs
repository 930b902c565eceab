/*
 * Holds one rollup rule. It is built from a rollupRule XML element, can be cloned, and is written
 * back out either as a JavaScript constructor call or as a rollupRule element. The XML constructor
 * fills each setting from its attribute when the attribute is present and keeps the field default
 * otherwise. Most malformed values become parser warnings rather than exceptions. Each
 * rollupCondition child is built by SequencingRollupRuleCondition and stored in the Conditions
 * array, which Clone, AddCondition and both output methods read. A rule with no rollupConditions
 * element is the one case that throws out of the constructor.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;

using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Helpers;


namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable]
    public class SequencingRollupRule : ScormContentPlayerObject
	{
        /// <summary>
        /// This field and rollupRuleId are reached only through their properties. Parsing, Clone
        /// and both output methods leave them untouched.
        /// </summary>
        private string scormObjectId;

        private int rollupRuleId;

        //IEEE754 - 64-bit floats - equivalent to c# double.
        // http://en.wikipedia.org/wiki/IEEE_754_floating-point_standard
        private double minimumPercent;

        /// <summary>
        /// These defaults apply when the element leaves an attribute out or gives one that cannot
        /// be parsed: combination and child set ANY, count 0 and action UNDEFINED. minimumPercent
        /// stays at 0.0.
        /// </summary>
        private ConditionCombination conditionCombination = new ConditionCombination(ConditionCombinationValue.ANY);
        private ChildActivitySet childActivitySet = new ChildActivitySet(ChildActivitySetValue.ANY);
        private PositiveInteger minimumCount = new PositiveInteger(0);
        private RollupAction action = new RollupAction(RollupActionValue.UNDEFINED);
        
		/// <summary>
		/// Clone uses this parameterless constructor. It leaves every field at its declared default
		/// and Conditions empty.
		/// </summary>
		public SequencingRollupRule(){}


        public SequencingRollupRule(XmlElement elRollupRule) 
		{



            // Each optional attribute below is handled the same way. If it is absent, the default
            // stays. If its value is invalid, a warning is added through AddParserWarning, the
            // default still stays, and parsing moves on to the next setting.
            if (elRollupRule.HasAttribute("childActivitySet"))
            {
                try
                {
                    this.childActivitySet = new ChildActivitySet(elRollupRule.GetAttribute("childActivitySet"));
                }
                catch (ManifestFormatException e)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                        "Child Activity Set attribute",
                        e.Message)
                );


                }
            }
                

			if (elRollupRule.HasAttribute("minimumCount")) 
			{
                try
                {
                    // The number is read by XmlFunctions.GetIntAttribute and then wrapped in
                    // PositiveInteger. A ManifestFormatException raised by either step is caught
                    // below.
                    MinimumCount = new PositiveInteger(XmlFunctions.GetIntAttribute(elRollupRule, "minimumCount"));
                }
                catch(ManifestFormatException e)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                       "minimum count attribute",
                       e.Message)
                   );
                }
			}
			
			if (elRollupRule.HasAttribute("minimumPercent"))
			{
				// The text is checked with IsValidDouble before Double.Parse, so bad text gives an
				// InvalidDoubleError warning instead of a FormatException. A fresh
				// NumberFormatInfo uses culture-independent symbols, so "0.75" is read as 0.75
				// whatever the thread culture is.
				if(ParserUtil.IsValidDouble(XmlFunctions.GetCollapsableStringAttribute(elRollupRule, "minimumPercent"), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo()))  {
					MinimumPercent = Double.Parse(elRollupRule.GetAttribute("minimumPercent"), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
				}  else  {
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidDoubleError),
						"Minimum Percent",
						elRollupRule.GetAttribute("minimumPercent"))
					);
				}
			}

            // pull the conditions out of the rollup rule.
			XmlElement elConds = XmlFunctions.GetImmediateChildByName(elRollupRule, "rollupConditions");

			if (elConds != null)
			{
				if (elConds.HasAttribute("conditionCombination"))
				{
                    try
                    {
                        this.conditionCombination = new ConditionCombination(XmlFunctions.GetCollapsableStringAttribute(elConds, "conditionCombination"));
                    }
                    catch (ManifestFormatException e)
                    {                        
                        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                           "Condition Combination attribute",
                           e.Message)
                       );
                    }
				}

                // Conditions are gathered in an ArrayList and turned into a typed array once, at
                // the end. A condition whose constructor throws ManifestFormatException is skipped
                // with a warning, so two valid conditions out of three give an array of length 2.
                ArrayList condArray = new ArrayList();
				foreach(XmlElement elCond in XmlFunctions.GetImmediateChildrenByName(elConds, "rollupCondition"))
				{
                    try
                    {
                        SequencingRollupRuleCondition ruleCond = new SequencingRollupRuleCondition(elCond);
                        // Rollup is called before Add. If Rollup throws ManifestFormatException,
                        // the condition is reported and is not stored.
                        this.Rollup(ruleCond);
                        condArray.Add(ruleCond);	
                    }
                    catch (ManifestFormatException e)
                    {
                        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "rollup rule condition",
                            e.Message)
                    );
                    }
				}
                this.Conditions = (SequencingRollupRuleCondition[])condArray.ToArray(typeof(SequencingRollupRuleCondition));
			}
			else
			{
				// Unlike the other problems in this constructor, this exception is not caught
				// here. It leaves the constructor, and the caller has to handle the missing
				// rollupConditions element.
				throw new ManifestFormatException("A Rollup Rule was encountered that does not have any conditions.");
			}

			// A missing rollupAction gives null here. It is reported as a ManifestFormatException,
			// so the catch below handles it.
			XmlElement elAction = XmlFunctions.GetImmediateChildByName(elRollupRule, "rollupAction");

            try
            {
                if (elAction == null)
                {
                    throw new ManifestFormatException("A Rollup Rule was encountered that does not have a rollup action.");
                }
                if (elAction.HasAttribute("action"))
                {
                    // The attribute text passes through the inherited BestMatchAndWarn before
                    // RollupAction is built from it. A ManifestFormatException from either call is
                    // caught below.
                    this.action = new RollupAction(this.BestMatchAndWarn(XmlFunctions.GetIdentifierStringAttribute(elAction, "action"),"Rollup action"));
                }
                else
                {
                    AddParserWarning(
                        Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.RollupActionInvalidSyntaxError))
                    );
                    // When there is no action attribute, a syntax warning is logged and the
                    // element's inner text is used as the action value.
                    this.action = new RollupAction(elAction.InnerText);
                }
            }
            catch (ManifestFormatException e)
            {
                // Only a missing or unusable action sets ParseFailed in this constructor. The
                // other bad values only warn and keep their defaults.
                this.ParseFailed = true;
                AddParserWarning(
                    Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingRollupInvalidError),
                    "rollup action",
                    e.Message)
                );
            }
		}


        /// <summary>
        /// Returns a new rule with the same settings and its own clone of each condition.
        /// ScormObjectId and RollupRuleId are not carried over.
        /// </summary>
        public SequencingRollupRule Clone()
        {
            SequencingRollupRule clone = new SequencingRollupRule();
            SequencingRollupRule.CopyPropertiesFromOneObjectToAnother(clone, this);
            return clone;
        }

        /// <summary>
        /// The combination, child set, count, percent and action are assigned as they are, while
        /// each condition is cloned. The new list starts from the target's own Conditions and the
        /// copies are appended to it. When called from Clone the target list is empty, so a rule
        /// with 3 conditions gives a clone with 3.
        /// </summary>
        private static void CopyPropertiesFromOneObjectToAnother(SequencingRollupRule to, SequencingRollupRule from) 
        {
            to.ConditionCombination = from.ConditionCombination;
            to.ChildActivitySet = from.ChildActivitySet;
            to.MinimumCount = from.MinimumCount;
            to.MinimumPercent = from.MinimumPercent;
            to.action = from.action;

            ArrayList newConds = new ArrayList(to.Conditions);

            foreach (SequencingRollupRuleCondition cond in from.Conditions)
            {
                newConds.Add(cond.Clone());
            }

            to.Conditions = (SequencingRollupRuleCondition[])newConds.ToArray(typeof(SequencingRollupRuleCondition));
        }


        /// <summary>
        /// Builds the text of a JavaScript constructor call with positional arguments: combination,
        /// child set, count, percent, action, then the conditions array. Each argument goes on its
        /// own line, one tab deeper than the caller's prefix. Reordering these lines changes which
        /// value each argument position receives.
        /// </summary>
        public override string ToJavaScriptObject(string tabPrefix) 
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("new SequencingRollupRule (\r\n");
            tabPrefix += "\t"; // indent

            sb.Append(tabPrefix + JavaScript.Write(this.conditionCombination.ToString()) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(this.childActivitySet.ToString()) + ", \r\n");
            // The PositiveInteger is cast to int so it is written as a plain number.
            sb.Append(tabPrefix + JavaScript.Write((int) this.minimumCount) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(this.minimumPercent) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(this.action.ToString()) + ", \r\n");
            sb.Append(JavaScript.WriteCollectionAsArray(this.Conditions, tabPrefix) + "\r\n");
            sb.Append(tabPrefix + ")");

            return sb.ToString();
        }
		
		
		public XmlElement ToXmlElement(XmlDocument doc) 
		{
            // With two arguments, XmlDocument.CreateElement treats the second as the namespace
            // URI, so every element built here carries "imsss" in that role.
            XmlElement elRollupRule = doc.CreateElement("rollupRule", "imsss");
            // Every attribute is written even when it still holds its default. A rule parsed
            // without minimumCount therefore comes back out with minimumCount="0".
            elRollupRule.SetAttribute("childActivitySet", this.ChildActivitySet.ToString());
            elRollupRule.SetAttribute("minimumCount", ((int)this.MinimumCount).ToString());
            // This uses invariant formatting, so the decimal separator matches what the invariant
            // parse above accepts.
            elRollupRule.SetAttribute("minimumPercent", ((double)this.MinimumPercent).ToString(System.Globalization.CultureInfo.InvariantCulture));
            
            XmlElement elRollupConditions = doc.CreateElement("rollupConditions", "imsss");
            elRollupConditions.SetAttribute("conditionCombination", this.ConditionCombination.ToString());

            foreach (SequencingRollupRuleCondition cond in this.Conditions)
            {
                elRollupConditions.AppendChild(cond.ToXmlElement(doc));
            }

            elRollupRule.AppendChild(elRollupConditions);

            XmlElement elRollupAction = doc.CreateElement("rollupAction", "imsss");
            // The action is always written as an attribute, even when the source gave it as the
            // element's text.
            elRollupAction.SetAttribute("action", this.action.ToString());

            elRollupRule.AppendChild(elRollupAction);
            return elRollupRule;
        }

        /// <summary>
        /// Builds a new array one element longer instead of changing the old one, so any reference
        /// to the earlier Conditions array keeps its previous contents.
        /// </summary>
        public void AddCondition(SequencingRollupRuleCondition condition)
        {
            ArrayList condArray = new ArrayList(this.Conditions);

            condArray.Add(condition);

            this.Conditions  = condArray.ToArray(typeof(SequencingRollupRuleCondition)) as SequencingRollupRuleCondition[];
        }


        public ConditionCombination ConditionCombination
        {
            get { return conditionCombination; }
            set { conditionCombination = value; }
        }

        public ChildActivitySet ChildActivitySet
        {
            get { return childActivitySet; }
            set { childActivitySet = value; }
        }

        public PositiveInteger MinimumCount
        {
            get { return minimumCount; }
            set { minimumCount = value; }
        }

        public double MinimumPercent
        {
            get { return minimumPercent; }
            set { minimumPercent = value; }
        }

        public RollupAction Action
        {
            get { return action; }
            set { action = value; }
        }

        /// <summary>
        /// This public field starts as an empty array, so the loops in Clone, AddCondition and
        /// ToXmlElement also work on a rule that never parsed any conditions.
        /// </summary>
        public SequencingRollupRuleCondition[] Conditions = new SequencingRollupRuleCondition[0]; 

        public string ScormObjectId
        {
            get { return scormObjectId; }
            set { scormObjectId = value; }
        }

        public int RollupRuleId
        {
            get { return rollupRuleId; }
            set { rollupRuleId = value; }
        }
	}
}
