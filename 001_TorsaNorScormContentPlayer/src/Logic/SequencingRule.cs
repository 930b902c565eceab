/*
 * Holds one sequencing rule: a condition combination, a list of conditions, an action, and a rule
 * type derived from that action. The XML constructor reads every ruleConditions child, builds each
 * ruleCondition through SequencingRuleCondition, then reads ruleAction and sets the rule type from
 * the parsed action. Problems with the combination or with a condition become warnings, and only a
 * failing action sets ParseFailed. The result can be cloned, extended with AddCondition, and
 * written as a JavaScript constructor call or as an XML element whose name and namespace the
 * caller chooses.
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
    public class SequencingRule : ScormContentPlayerObject
	{

        private int sequencingRuleId;

        private string scormObjectId;

        /// <summary>
        /// Defaults to ALL, while the combination in SequencingRollupRule defaults to ANY.
        /// </summary>
        private ConditionCombination conditionCombination = new ConditionCombination(ConditionCombinationValue.ALL);

        private SequencingAction action = new SequencingAction(SequencingActionValue.UNDEFINED);
        /// <summary>
        /// Stays UNKNOWN until a ruleAction is parsed successfully. Neither ToJavaScriptObject nor
        /// ToXmlElement writes it.
        /// </summary>
        private SequencingRuleContext ruleType = new SequencingRuleContext(SequencingRuleContextValue.UNKNOWN);       

        /// <summary>
        /// This public field starts empty, so a rule with no ruleConditions element ends up with
        /// zero conditions rather than null or an exception.
        /// </summary>
        public SequencingRuleCondition[] RuleConditions = new SequencingRuleCondition[0];

		public SequencingRule()
		{}

		public SequencingRule(XmlElement elRule)
		{
            // Warn if there are more than 1 ruleConditions elements
            ArrayList ruleConditionsArray = XmlFunctions.GetImmediateChildrenByName(elRule, "ruleConditions");
            // More than one ruleConditions element only draws a warning, and all of them are still
            // processed below.
            if (ruleConditionsArray.Count > 1)
            {
                AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MultipleRuleConditionsError)));
            }

			ArrayList ruleConditions = new ArrayList();
			// pull the conditions out of the sequencing rule.
            foreach (XmlElement ruleCond in ruleConditionsArray)
			{
				if (ruleCond != null)
				{
                    // With several ruleConditions elements, each one that carries this attribute
                    // overwrites the combination, so the last such element decides. The conditions
                    // of all of them are pooled into one list.
                    if (ruleCond.HasAttribute("conditionCombination"))
                    {
                        try
                        {
                            this.ConditionCombination = new ConditionCombination(XmlFunctions.GetCollapsableStringAttribute(ruleCond, "conditionCombination"));
                        }
                        catch (ManifestFormatException e)
                        {
                            AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidConditionCombinationError), e.Message));
                        }
                    }
                    
					foreach(XmlElement elRuleCond in XmlFunctions.GetImmediateChildrenByName(ruleCond, "ruleCondition"))
					{
                        try
                        {
                            SequencingRuleCondition ruleCondition = new SequencingRuleCondition(elRuleCond);

                            // The condition is stored before Rollup is called. A
                            // ManifestFormatException from Rollup is therefore reported while the
                            // condition stays in the list.
                            ruleConditions.Add(ruleCondition);
                            this.Rollup(ruleCondition);
                        }
                        catch (ManifestFormatException e) {
                            AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                                "Sequencing Rule Condition",
                                e.Message)
                            );
                        }
					}
				}
			}

			this.RuleConditions = (SequencingRuleCondition[])ruleConditions.ToArray(typeof(SequencingRuleCondition));

			XmlElement elAction = XmlFunctions.GetImmediateChildByName(elRule, "ruleAction");
            // A missing ruleAction adds no warning and leaves the action UNDEFINED and the rule
            // type UNKNOWN.
            if( elAction != null  ) {
                try {
                    this.Action = new SequencingAction( BestMatchAndWarn(XmlFunctions.GetCollapsableStringAttribute(elAction, "action"), "Sequencing rule action") );
                    // The rule type is derived only from an action that parsed. If
                    // BestMatchAndWarn or the SequencingAction constructor throws, this line is
                    // skipped and the rule type keeps its earlier value.
                    this.ruleType.SetValueBySequencingActionValue(this.Action.Value);
                }
                catch (ManifestFormatException e)
                {
                    this.ParseFailed = true;
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingRollupInvalidError),
                        "sequencing rule action",
                        e.Message)
                    );
                }
            }

		}

        /// <summary>
        /// Replaces RuleConditions with a new array one element longer. Arrays obtained earlier
        /// keep their previous contents.
        /// </summary>
        public void AddCondition(SequencingRuleCondition condition)
        {
            ArrayList condArray = new ArrayList(this.RuleConditions);

            condArray.Add(condition);

            this.RuleConditions = condArray.ToArray(typeof(SequencingRuleCondition)) as SequencingRuleCondition[];
        }
        public SequencingRule Clone()
        {
            SequencingRule clone = new SequencingRule();
            SequencingRule.CopyPropertiesFromOneObjectToAnother(clone, this);
            return clone;
        }

        /// <summary>
        /// The combination and action are assigned as they are, and each condition is cloned. The
        /// copies are appended to the target's current list, which is empty when this is called
        /// from Clone.
        /// </summary>
        private static void CopyPropertiesFromOneObjectToAnother(SequencingRule to, SequencingRule from) 
        {
            to.ConditionCombination = from.ConditionCombination;
            to.Action = from.Action;

            ArrayList newConds = new ArrayList(to.RuleConditions);

            foreach (SequencingRuleCondition cond in from.RuleConditions)
            {
                newConds.Add(cond.Clone());
            }

            to.RuleConditions = (SequencingRuleCondition[])newConds.ToArray(typeof(SequencingRuleCondition));
        }


        /// <summary>
        /// Writes the combination, the action and the conditions array as positional arguments of a
        /// JavaScript constructor call, one per line and one tab deeper than the prefix.
        /// </summary>
        public override string ToJavaScriptObject(string tabPrefix) 
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("new SequencingRule (\r\n");
            tabPrefix += "\t"; // indent

            sb.Append(tabPrefix + JavaScript.Write(this.conditionCombination.ToString()) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(this.action.ToString()) + ", \r\n");
            sb.Append(JavaScript.WriteCollectionAsArray(this.RuleConditions, tabPrefix) + "\r\n");
            sb.Append(tabPrefix + ")");

            return sb.ToString();
        }




		/// <summary>
		/// The caller supplies the name and namespace of the outer element. The ruleConditions and
		/// ruleAction children are always created with "imsss" as their namespace argument.
		/// </summary>
		public XmlElement ToXmlElement(String elName, string ns, XmlDocument doc) 
        {
            XmlElement elRule = doc.CreateElement(elName, ns);

            XmlElement elConditions = doc.CreateElement("ruleConditions", "imsss");
            elConditions.SetAttribute("conditionCombination", this.ConditionCombination.ToString());
            foreach (SequencingRuleCondition cond in this.RuleConditions)
            {
                elConditions.AppendChild(cond.ToXmlElement(doc));
            }

            elRule.AppendChild(elConditions);

            XmlElement elRuleAction = doc.CreateElement("ruleAction", "imsss");
            // The action attribute is written from Action.Value rather than from Action itself.
            elRuleAction.SetAttribute("action", this.Action.Value.ToString());

            elRule.AppendChild(elRuleAction);
            return elRule;
        }

        public ConditionCombination ConditionCombination
        {
            get { return conditionCombination; }
            set { conditionCombination = value; }
        }

        public SequencingAction Action
        {
            get { return this.action; }
            set { this.action = value; }
        }

        public int SequencingRuleId
        {
            get { return sequencingRuleId; }
            set { sequencingRuleId = value; }
        }


        public string ScormObjectId
        {
            get { return scormObjectId; }
            set { scormObjectId = value; }
        }

        public SequencingRuleContext RuleType
        {
            get { return ruleType; }
            set { ruleType = value; }
        }
    }
}
