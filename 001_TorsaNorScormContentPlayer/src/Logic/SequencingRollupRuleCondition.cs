/*
 * Holds one rollupCondition of a rollup rule: an operator and a condition read from the element's
 * attributes, with defaults NO_OP and NEVER when they are absent. SequencingRollupRule builds one
 * for each rollupCondition child, clones them, and asks each for its JavaScript and XML forms.
 */
using System;
using System.Text;
using System.Xml;

using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Helpers;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable]
    public class SequencingRollupRuleCondition : ScormContentPlayerObject
	{
        private string scormObjectId;

        private int rollupRuleId;

        private int rollupRuleCondId;

        /// <summary>
        /// These defaults stay when an attribute is absent or rejected. A condition element with no
        /// condition attribute therefore stays NEVER without any warning.
        /// </summary>
        private RuleOperator ruleOperator = new RuleOperator(RuleOperatorValue.NO_OP);
        private RollupCondition condition = new RollupCondition(RollupConditionValue.NEVER);

        public SequencingRollupRuleCondition()
        {

        }

		public SequencingRollupRuleCondition(XmlElement elCondition)
		{

            // A bad operator only adds a warning and leaves NO_OP in place. It does not mark the
            // parse as failed.
            if (elCondition.HasAttribute("operator"))
            {
                try
                {
                    this.ruleOperator = new RuleOperator(XmlFunctions.GetCollapsableStringAttribute(elCondition, "operator"));

                }
                catch (ManifestFormatException e)
                {
                    
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                    "rollup rule operator",
                    e.Message)
                );
                }
            }

			if (elCondition.HasAttribute("condition"))
			{
                
				try {
                    // The condition text passes through the inherited BestMatchAndWarn before
                    // RollupCondition is built. A ManifestFormatException here sets ParseFailed,
                    // which a bad operator does not.
                    this.condition = new RollupCondition(this.BestMatchAndWarn(XmlFunctions.GetCollapsableStringAttribute(elCondition, "condition"), "Rollup condition"));
				} catch (ManifestFormatException e) {
                    
					this.ParseFailed = true;
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingRollupInvalidError),
						"rollup rule condition",
						e.Message)
					);
				}

			}
		}


        /// <summary>
        /// The clone gets only the operator and the condition. Its three ids stay at their
        /// defaults.
        /// </summary>
        public SequencingRollupRuleCondition Clone() 
        {
            SequencingRollupRuleCondition clone = new SequencingRollupRuleCondition();
            SequencingRollupRuleCondition.CopyPropertiesFromOneObjectToAnother(clone, this);
            return clone;
        }


        private static void CopyPropertiesFromOneObjectToAnother(SequencingRollupRuleCondition to, SequencingRollupRuleCondition from) 
		{
            to.RuleOperator = from.RuleOperator;
            to.Condition = from.Condition;
		}



        /// <summary>
        /// Emits a JavaScript constructor call with the operator first and the condition second,
        /// each on its own line one tab deeper than the prefix. Only the closing parenthesis
        /// follows the last argument, with no comma.
        /// </summary>
        public override string ToJavaScriptObject(string tabPrefix) 
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("new SequencingRollupRuleCondition (\r\n");
            tabPrefix += "\t"; // indent

            sb.Append(tabPrefix + JavaScript.Write(this.ruleOperator.ToString()) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(this.condition.ToString()) + "\r\n");

            sb.Append(tabPrefix + ")");

            return sb.ToString();
        }


        public XmlElement ToXmlElement(XmlDocument doc) 
        {
            // Both attributes are always written, including default values, and the element uses
            // "imsss" as its namespace argument.
            XmlElement elCond = doc.CreateElement("rollupCondition", "imsss");
            elCond.SetAttribute("operator", this.ruleOperator.ToString());
            elCond.SetAttribute("condition", this.condition.ToString());

            return elCond;
        }


        public RuleOperator RuleOperator
        {
            get { return ruleOperator; }
            set { ruleOperator = value; }
        }

        public RollupCondition Condition
        {
            get { return condition; }
            set { condition = value; }
        }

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

        public int RollupRuleCondId
        {
            get { return rollupRuleCondId; }
            set { rollupRuleCondId = value; }
        }
	}
}
