/*
 * Holds one condition of a sequencing rule: the condition itself, an optional referenced
 * objective, a measure threshold and an operator, each read from an attribute of a ruleCondition
 * element. Absent attributes keep the field defaults. A bad threshold or operator only adds a
 * warning, while a condition that cannot be matched marks the object as failed. SequencingRule
 * creates, clones and serializes these objects, and the same four values go out either as
 * JavaScript arguments or as ruleCondition attributes.
 */
using System;
using System.Text;
using System.Xml;

using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Helpers;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable]
    public class SequencingRuleCondition : ScormContentPlayerObject
	{

        private string scormObjectId;

        private int sequencingRuleId;

        private int sequencingRuleCondId;


        /// <summary>
        /// Defaults are an UNKNOWN condition, an empty objective, a threshold of 0.0 and the NO_OP
        /// operator.
        /// </summary>
        private SequencingCondition condition = new SequencingCondition(SequencingConditionValue.UNKNOWN);
		private string referencedObjective = "";
		private double measureThreshold = 0.0;
        private RuleOperator ruleOperator = new RuleOperator(RuleOperatorValue.NO_OP);

        public SequencingRuleCondition()
        {
  
        }

		public SequencingRuleCondition(XmlElement elRuleCondition)
		{
			if (elRuleCondition.HasAttribute("referencedObjective")) 
			{
				// This read is not wrapped in a try, so any exception from it leaves the
				// constructor. SequencingRule catches only ManifestFormatException, so any other
				// exception type goes past it as well.
				this.ReferencedObjective = XmlFunctions.GetIdentifierStringAttribute(elRuleCondition, "referencedObjective");
			}
			if (elRuleCondition.HasAttribute("measureThreshold")) 
			{
				// The collapsed attribute text is validated first, and that same collapsed text is
				// then parsed with a fresh NumberFormatInfo, so "0.6" becomes 0.6 regardless of
				// thread culture. An invalid value such as "abc" adds an InvalidDoubleError
				// warning, and the threshold stays 0.0.
				if(ParserUtil.IsValidDouble(XmlFunctions.GetCollapsableStringAttribute(elRuleCondition, "measureThreshold"), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo()))  {
					MeasureThreshold = Double.Parse(XmlFunctions.GetCollapsableStringAttribute(elRuleCondition, "measureThreshold"), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
				}  else  {
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidDoubleError),
						"Measure Threshold",
						XmlFunctions.GetCollapsableStringAttribute(elRuleCondition, "measureThreshold"))
					);
				}
			}
			if (elRuleCondition.HasAttribute("operator")) 
			{
                try
                {
                    // A rejected operator leaves NO_OP in place and does not mark the parse as
                    // failed.
                    this.RuleOperator = new RuleOperator(XmlFunctions.GetCollapsableStringAttribute(elRuleCondition, "operator"));
                }
                catch (ManifestFormatException e)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "sequencing rule operator",
                            e.Message)
                        );
                }
			}
			if (elRuleCondition.HasAttribute("condition"))
			{
				try {
					// The condition text passes through the inherited BestMatchAndWarn first. A
					// ManifestFormatException from it or from SequencingCondition sets
					// ParseFailed.
					this.Condition = new SequencingCondition(BestMatchAndWarn(XmlFunctions.GetCollapsableStringAttribute(elRuleCondition, "condition"),"Sequencing rule condition"));
				} catch (ManifestFormatException e) {
					this.ParseFailed = true;
					AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.SequencingRollupInvalidError),
						"sequencing condition",
						e.Message)
					);
				}
			}
		}

        public SequencingRuleCondition Clone()
        {
            // The clone gets the four rule values. The three ids are not copied.
            SequencingRuleCondition clone = new SequencingRuleCondition();
            SequencingRuleCondition.CopyPropertiesFromOneObjectToAnother(clone, this);
            return clone;
        }

        private static void CopyPropertiesFromOneObjectToAnother(SequencingRuleCondition to, SequencingRuleCondition from) 
        {
            to.Condition = from.Condition;
            to.ReferencedObjective = from.ReferencedObjective;
            to.MeasureThreshold = from.MeasureThreshold;
            to.RuleOperator = from.RuleOperator;
        }


        /// <summary>
        /// The argument order is condition, referenced objective, threshold, operator. The operator
        /// line ends without a comma, just before the closing parenthesis.
        /// </summary>
        public override string ToJavaScriptObject(string tabPrefix) 
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("new SequencingRuleCondition (\r\n");
            tabPrefix += "\t"; // indent

            sb.Append(tabPrefix + JavaScript.Write(this.condition.ToString()) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(this.referencedObjective) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(this.measureThreshold) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(this.ruleOperator.ToString()) + "\r\n");

            sb.Append(tabPrefix + ")");

            return sb.ToString();
        }


        public XmlElement ToXmlElement(XmlDocument doc)
        {
            XmlElement elCondition = doc.CreateElement("ruleCondition", "imsss");
            // The objective is written even when it is empty, which gives referencedObjective="".
            elCondition.SetAttribute("referencedObjective", referencedObjective);
            // This uses the invariant culture, so 0.5 is always written as "0.5".
            elCondition.SetAttribute("measureThreshold", this.MeasureThreshold.ToString(System.Globalization.CultureInfo.InvariantCulture));
            elCondition.SetAttribute("operator", this.RuleOperator.ToString());
            elCondition.SetAttribute("condition", this.Condition.ToString());

            return elCondition;
        }

        public SequencingCondition Condition
        {
            get { return condition; }
            set { condition = value; }
        }

        public string ReferencedObjective
        {
            get { return referencedObjective; }
            set { referencedObjective = value; }
        }

        public double MeasureThreshold
        {
            get { return measureThreshold; }
            set { measureThreshold = value; }
        }

        public RuleOperator RuleOperator
        {
            get { return ruleOperator; }
            set { ruleOperator = value; }
        }

        public string ScormObjectId
        {
            get { return scormObjectId; }
            set { scormObjectId = value; }
        }

        public int SequencingRuleId
        {
            get { return sequencingRuleId; }
            set { sequencingRuleId = value; }
        }

        public int SequencingRuleCondId
        {
            get { return sequencingRuleCondId; }
            set { sequencingRuleCondId = value; }
        }
	}
}
