/*
 * Records whether a sequencing rule is a pre-condition, post-condition or exit rule. The value can
 * come from the enum, an int, manifest text, or be inferred later from the rule's action through
 * SetValueBySequencingActionValue. ToString writes "Pre", "Post" or "Exit", which the string
 * constructor reads back after lowercasing.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct SequencingRuleContext
    {
        public SequencingRuleContextValue Value;

        public SequencingRuleContext(SequencingRuleContextValue value)
        {
            Value = value;
        }

        /// <summary>
        /// Any int outside the defined enum values throws ScormContentPlayerApplicationException
        /// rather than being cast through.
        /// </summary>
        public SequencingRuleContext(int value)
        {
            if(Enum.IsDefined(typeof(SequencingRuleContextValue), value))
            {
                Value = (SequencingRuleContextValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is a not a valid Sequencing Rule Context.", value.ToString()));
            }
        }

        /// <summary>
        /// Two spellings are accepted for each context: the rule element names such as
        /// "preConditionRule" and the short forms that ToString emits, each compared after
        /// lowercasing and trimming. So "PostConditionRule" and " post " both yield POST.
        /// </summary>
        public SequencingRuleContext(string vocab)
        {
            string s = vocab.ToLowerInvariant().Trim();
            switch (s)
            {
                case "preconditionrule": Value = SequencingRuleContextValue.PRE;
                    break;
                case "postconditionrule": Value = SequencingRuleContextValue.POST;
                    break;
                case "exitconditionrule": Value = SequencingRuleContextValue.EXIT;
                    break;
                case "pre": Value = SequencingRuleContextValue.PRE;
                    break;
                case "post": Value = SequencingRuleContextValue.POST;
                    break;
                case "exit": Value = SequencingRuleContextValue.EXIT;
                    break;
                default: throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid Sequencing Rule Context.", vocab));
            }
        }

        /// <summary>
        /// Overwrites Value from the action: SKIP, DISABLED, HIDDEN_FROM_CHOICE and
        /// STOP_FORWARD_TRAVERSAL give PRE, the exit, retry, continue and previous actions give
        /// POST, and EXIT alone gives EXIT. Because this is a struct, calling it on a copy, such as
        /// one returned from a property getter, leaves the stored value unchanged.
        /// </summary>
        public void SetValueBySequencingActionValue(SequencingActionValue seqAction)
        {
            switch(seqAction)
            {
                //These are actually pre-conditions
                case SequencingActionValue.SKIP: Value = SequencingRuleContextValue.PRE; break;
                case SequencingActionValue.DISABLED: Value = SequencingRuleContextValue.PRE; break;
                case SequencingActionValue.HIDDEN_FROM_CHOICE: Value = SequencingRuleContextValue.PRE; break;
                case SequencingActionValue.STOP_FORWARD_TRAVERSAL: Value = SequencingRuleContextValue.PRE; break;

                //These are actually post-conditions
                case SequencingActionValue.EXIT_PARENT: Value = SequencingRuleContextValue.POST; break;
                case SequencingActionValue.EXIT_ALL: Value = SequencingRuleContextValue.POST; break;
                case SequencingActionValue.RETRY: Value = SequencingRuleContextValue.POST; break;
                case SequencingActionValue.RETRY_ALL: Value = SequencingRuleContextValue.POST; break;
                case SequencingActionValue.CONTINUE: Value = SequencingRuleContextValue.POST; break;
                case SequencingActionValue.PREVIOUS: Value = SequencingRuleContextValue.POST; break;

                //Exit conditions
                case SequencingActionValue.EXIT: Value = SequencingRuleContextValue.EXIT; break;
                // Any action not listed is treated as a manifest error, so adding a new
                // SequencingActionValue without a case here makes this method throw for it.
                default: throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid Sequencing Rule Action.", seqAction.ToString()));                
            }

        }
        

        /// <summary>
        /// Title-cased output still round-trips because the string constructor lowercases before
        /// matching "pre", "post" or "exit".
        /// </summary>
        public override string ToString()
        {
            switch(Value)
            {
                case SequencingRuleContextValue.PRE:
                    return "Pre";
                case SequencingRuleContextValue.POST:
                    return "Post";
                case SequencingRuleContextValue.EXIT:
                    return "Exit";
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid Sequencing Rule Context.", Value));
            }
        }
    }
}
