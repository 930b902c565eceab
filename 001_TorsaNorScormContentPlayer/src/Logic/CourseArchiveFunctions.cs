/*
 * Wraps sequencing and rollup setting enums in small serializable structs, plus a UTC time value,
 * so they can be built from typed values, raw integers or manifest text and turned back into
 * display text. The enum wrappers share one shape: a constructor that stores the enum as given, an
 * integer constructor that accepts only declared enum members, a text constructor that normalizes
 * case and spacing before matching fixed phrases, and a ToString that maps each handled member to
 * a label and throws for anything else. Unrecognized text mostly raises ManifestFormatException,
 * while bad integers and unmapped values raise ScormContentPlayerApplicationException. ScormTime
 * instead holds a DateTime, with a sentinel meaning undefined, and an optional description, parsed
 * from an ISO 8601 string or from an XML date element.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Xml;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Struct to represent ResetRunTimeDataTiming as defined by WSF
    /// </summary>
    [Serializable]
    public struct ResetRunTimeDataTiming
    {
        /// <summary>
        /// Public and mutable, so a direct assignment or cast can place an undeclared number here
        /// without passing the constructor checks. ToString then reaches its throwing default
        /// branch.
        /// </summary>
        public ResetRunTimeDataTimingValue Value;

        /// <summary>
        /// Stores the enum as given, without checking it, so a cast integer that names no member is
        /// kept as is.
        /// </summary>
        public ResetRunTimeDataTiming(ResetRunTimeDataTimingValue value)
        {
            Value = value;
        }

        //This constructor takes an int and converts it to the value enum (if it can)
        public ResetRunTimeDataTiming(int value)
        {
            // Enum.IsDefined accepts only integers equal to a declared member of
            // ResetRunTimeDataTimingValue. Any other number throws instead of producing an
            // undeclared enum value.
            if (Enum.IsDefined(typeof (ResetRunTimeDataTimingValue), value))
            {
                Value = (ResetRunTimeDataTimingValue) value;
            }
            else
            {
                // The message comes from Implementation.GetString, with the rejected number
                // filling {0} and the setting name filling {1}.
                throw
                    new ScormContentPlayerApplicationException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                 value.ToString(),
                                                 "Reset Runtime Data Timing value")
                    );
            }
        }

        public ResetRunTimeDataTiming(string vocab)
        {
            // The text is lowercased with the invariant culture and trimmed at both ends, so '
            // Never ' and 'NEVER' both match. Inner spacing must match exactly, so 'when  exit is
            // not suspend' written with two spaces is rejected. A null vocab throws
            // NullReferenceException here, before any matching.
            switch (vocab.ToLowerInvariant().Trim())
            {
                case "never":
                    Value = ResetRunTimeDataTimingValue.NEVER;
                    break;
                case "when exit is not suspend":
                    Value = ResetRunTimeDataTimingValue.WHEN_EXIT_IS_NOT_SUSPEND;
                    break;
                case "on each new sequencing attempt":
                    Value = ResetRunTimeDataTimingValue.ON_EACH_NEW_SEQUENCING_ATTEMPT;
                    break;
                default:
                    // Text that matches no phrase is reported as a manifest format problem, and
                    // the message carries the original, untrimmed text.
                    throw new ManifestFormatException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                 vocab,
                                                 "Reset Runtime Data Timing value")
                    );
            }
        }

        /// <summary>
        /// Convert the value of this instance in its string representation
        /// </summary>
        /// <returns>string representing this value</returns>
        /// <exception cref="ScormContentPlayerApplicationException">this values Value is not a </exception>
        public override string ToString() 
        {
            string valueAsString;

            // Each label is the same lowercase phrase the text constructor accepts, so passing the
            // output of ToString back to that constructor gives the same Value for all three
            // members.
            switch (Value) 
            {
                case ResetRunTimeDataTimingValue.NEVER:                        valueAsString = "never"; break;
                case ResetRunTimeDataTimingValue.WHEN_EXIT_IS_NOT_SUSPEND:     valueAsString = "when exit is not suspend"; break;
                case ResetRunTimeDataTimingValue.ON_EACH_NEW_SEQUENCING_ATTEMPT:  valueAsString = "on each new sequencing attempt"; break;
                default:
                    // Reached only when Value holds a number outside the three handled members.
                    // The undeclared enum is written into the message as its number.
                    throw new ScormContentPlayerApplicationException(
                                    Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                             Value,
                                                             "Reset Runtime Data Timing value")
                    );
            }

            return valueAsString;
        }
    }

    /// <summary>
    /// Struct to represent RollupAction as defined by WSF
    /// </summary>
    [Serializable]
    public struct RollupAction
    {
        public RollupActionValue Value;

        public RollupAction(RollupActionValue value)
        {
            Value = value;
        }

        //This constructor takes an int and converts it to the value enum (if it can)
        public RollupAction(int value)
        {
            // Same integer check as the other wrappers. A number that names no RollupActionValue
            // member throws instead of being stored.
            if (Enum.IsDefined(typeof (RollupActionValue), value))
            {
                Value = (RollupActionValue) value;
            }
            else
            {
                throw
                    new ScormContentPlayerApplicationException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                 value.ToString(),
                                                 "Rollup Action")
                    );
            }
        }

        public RollupAction(string vocab)
        {
            // The text is trimmed and lowercased only. 'notSatisfied' matches, but 'not satisfied'
            // does not, because inner spaces are kept.
            switch (vocab.ToLowerInvariant().Trim())
            {
                case "satisfied":
                    Value = RollupActionValue.SATISFIED;
                    break;
                case "notsatisfied":
                    Value = RollupActionValue.NOT_SATISFIED;
                    break;
                case "completed":
                    Value = RollupActionValue.COMPLETED;
                    break;
                case "incomplete":
                    Value = RollupActionValue.INCOMPLETE;
                    break;
                default:
                    throw new ManifestFormatException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                 vocab,
                                                 "Rollup Action")
                    );
            }
        }

        /// <summary>
        /// Convert the value of this instance in its string representation
        /// </summary>
        /// <returns>string representing this value</returns>
        /// <exception cref="ScormContentPlayerApplicationException">this values Value is not a </exception>
        public override string ToString()
        {
            string valueAsString;

            // The labels are display text and do not all parse back. 'Not Satisfied' becomes 'not
            // satisfied' after normalization, which misses the 'notsatisfied' case and throws
            // ManifestFormatException. 'Satisfied', 'Completed' and 'Incomplete' round-trip.
            switch (Value) 
            {
                case RollupActionValue.SATISFIED:       valueAsString = "Satisfied"; break;
                case RollupActionValue.NOT_SATISFIED:   valueAsString = "Not Satisfied"; break;
                case RollupActionValue.COMPLETED:       valueAsString = "Completed"; break;
                case RollupActionValue.INCOMPLETE:      valueAsString = "Incomplete"; break;
                default:
                    throw new ScormContentPlayerApplicationException(
                                    Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                             Value,
                                                             "Rollup Action")
                    );
            }

            return valueAsString;
        }
    }

    /// <summary>
    /// Struct to represent RollupCondition as defined by WSF
    /// </summary>
    [Serializable]
    public struct RollupCondition
    {
        public RollupConditionValue Value;

        public RollupCondition(RollupConditionValue value)
        {
            Value = value;
        }

        //This constructor takes an int and converts it to the value enum (if it can)
        public RollupCondition(int value)
        {
            // A number that names no RollupConditionValue member throws
            // ScormContentPlayerApplicationException, not ManifestFormatException.
            if (Enum.IsDefined(typeof (RollupConditionValue), value))
            {
                Value = (RollupConditionValue) value;
            }
            else
            {
                throw
                    new ScormContentPlayerApplicationException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                 value.ToString(),
                                                 "Rollup Condition")
                    );
            }
        }

        public RollupCondition(string vocab)
        {
            // Removes every space instead of trimming, so 'Objective Status Known' becomes
            // 'objectivestatusknown' and matches. Only the space character is removed, so a tab or
            // line break inside the text stays and the match fails.
            string lowerVocab = vocab.ToLowerInvariant().Replace(" ", "");
            switch (lowerVocab)
            {
                case "satisfied":
                    Value = RollupConditionValue.SATISFIED;
                    break;
                case "objectivestatusknown":
                    Value = RollupConditionValue.OBJECTIVE_STATUS_KNOWN;
                    break;
                case "objectivemeasureknown":
                    Value = RollupConditionValue.OBJECTIVE_MEASURE_KNOWN;
                    break;
                case "completed":
                    Value = RollupConditionValue.COMPLETED;
                    break;
                case "activityprogressknown":
                    Value = RollupConditionValue.ACTIVITY_PROGRESS_KNOWN;
                    break;
                case "attempted":
                    Value = RollupConditionValue.ATTEMPTED;
                    break;
                case "attemptlimitexceeded":
                    Value = RollupConditionValue.ATTEMPT_LIMIT_EXCEEDED;
                    break;
                case "timelimitexceeded":
                    Value = RollupConditionValue.TIME_LIMIT_EXCEEDED;
                    break;
                case "outsideavailabletimerange":
                    Value = RollupConditionValue.OUTSIDE_AVAILABLE_TIME_RANGE;
                    break;
                // 'never' is accepted here, while SequencingCondition accepts 'always' in its
                // place and has no 'never'.
                case "never":
                    Value = RollupConditionValue.NEVER;
                    break;
                default:
                    throw new ManifestFormatException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                 vocab,
                                                 "Rollup Condition")
                    );
            }
        }

        /// <summary>
        /// Convert the value of this instance in its string representation
        /// </summary>
        /// <returns>string representing this value</returns>
        /// <exception cref="ScormContentPlayerApplicationException">this values Value is not a </exception>
        public override string ToString()
        {
            string valueAsString;

            // Because the text constructor strips spaces, every label here parses back to the same
            // member. For example, 'Outside Available Time Range' normalizes to
            // 'outsideavailabletimerange'.
            switch (Value) 
            {
                case RollupConditionValue.SATISFIED:                    valueAsString = "Satisfied"; break;
                case RollupConditionValue.OBJECTIVE_STATUS_KNOWN:       valueAsString = "Objective Status Known"; break;
                case RollupConditionValue.OBJECTIVE_MEASURE_KNOWN:      valueAsString = "Objective Measure Known"; break;
                case RollupConditionValue.COMPLETED:                    valueAsString = "Completed"; break;
                case RollupConditionValue.ACTIVITY_PROGRESS_KNOWN:      valueAsString = "Activity Progress Known"; break;
                case RollupConditionValue.ATTEMPTED:                    valueAsString = "Attempted"; break;
                case RollupConditionValue.ATTEMPT_LIMIT_EXCEEDED:       valueAsString = "Attempt Limit Exceeded"; break;
                case RollupConditionValue.TIME_LIMIT_EXCEEDED:          valueAsString = "Time Limit Exceeded"; break;
                case RollupConditionValue.OUTSIDE_AVAILABLE_TIME_RANGE: valueAsString = "Outside Available Time Range"; break;
                case RollupConditionValue.NEVER:                        valueAsString = "Never"; break;
                default:
                    throw new ScormContentPlayerApplicationException(
                                    Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                             Value,
                                                             "Rollup Condition")
                    );
            }

            return valueAsString;
        }
    }

    /// <summary>
    /// Struct to represent RsopSynchMode as defined by WSF
    /// </summary>
    [Serializable]
    public struct RsopSynchMode
    {
        public RsopSynchModeType Value;

        public RsopSynchMode(RsopSynchModeType value)
        {
            Value = value;
        }

        //this constructor takes an int and converts it to the value enum (if it can)
        public RsopSynchMode(int value)
        {
            // Accepts only declared RsopSynchModeType members. Any other number throws.
            if (Enum.IsDefined(typeof (RsopSynchModeType), value))
            {
                Value = (RsopSynchModeType) value;
            }
            else
            {
                // Unlike the neighbouring structs, this message is built by plain string
                // concatenation and is not passed through Implementation.GetString.
                throw
                    new ScormContentPlayerApplicationException("The value '" +
                                                               value.ToString() +
                                                               "' is not a valid Synchronization Priority Setting");
            }
        }

        public RsopSynchMode(string vocab)
        {
            // The text is trimmed and lowercased, so 'Most Recent' matches 'most recent'. Words
            // must be separated by exactly one space.
            switch (vocab.ToLowerInvariant().Trim())
            {
                case "most recent":    
                    Value = RsopSynchModeType.MostRecent;
                    break;
                case "simple":         
                    Value = RsopSynchModeType.Simple;
                    break;
                case "most complete":  
                    Value = RsopSynchModeType.MostComplete;
                    break;
                case "most satisfied": 
                    Value = RsopSynchModeType.MostSatisfied;
                    break;
                case "most done":      
                    Value = RsopSynchModeType.MostDone;
                    break;
                case "best done":      
                    Value = RsopSynchModeType.BestDone;
                    break;
                default:
                    throw new ManifestFormatException(
                        "The value '" + vocab + "' is not a valid Synchronization Priority Setting"
                    );
            }
        }

        /// <summary>
        /// Convert the value of this instance in its string representation
        /// </summary>
        /// <returns>string representing this value</returns>
        /// <exception cref="ScormContentPlayerApplicationException">this values Value is not a </exception>
        public override string ToString() 
        {
            string valueAsString;

            // Each label equals an accepted phrase, so ToString output fed back to the text
            // constructor gives the same member for all six values.
            switch (Value) 
            {
                case RsopSynchModeType.MostRecent:    
                    valueAsString = "most recent";
                    break;
                case RsopSynchModeType.Simple:
                    valueAsString = "simple";
                    break;
                case RsopSynchModeType.MostComplete:
                    valueAsString = "most complete";
                    break;
                case RsopSynchModeType.MostSatisfied:
                    valueAsString = "most satisfied";
                    break;
                case RsopSynchModeType.MostDone:
                    valueAsString = "most done";
                    break;
                case RsopSynchModeType.BestDone:
                    valueAsString = "best done";
                    break;
                default:
                    throw new ScormContentPlayerApplicationException(
                        "The value '" + Value + "' is not a valid Synchronization Priority Setting."
                    );
            }

            return valueAsString;
        }
    }

    /// <summary>
    /// Represents RuleOperator as defined by WSF
    /// </summary>
    [Serializable]
    public struct RuleOperator
    {
        public RuleOperatorValue Value;

        public RuleOperator(RuleOperatorValue value)
        {
            Value = value;
        }

        //This constructor takes an int and converts it to the value enum (if it can)
        public RuleOperator(int value)
        {
            if (Enum.IsDefined(typeof (RuleOperatorValue), value))
            {
                Value = (RuleOperatorValue) value;
            }
            else
            {
                throw
                    new ScormContentPlayerApplicationException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                 value.ToString(),
                                                 "Rule Operator")
                    );
            }
        }

        public RuleOperator(string vocab)
        {
            // Both 'noop' and 'no-op' select NO_OP, so either spelling in the manifest is
            // accepted.
            switch (vocab.ToLowerInvariant().Trim())
            {
                case "not":
                    Value = RuleOperatorValue.NOT;
                    break;
                case "noop":
                    Value = RuleOperatorValue.NO_OP;
                    break;
                case "no-op":
                    Value = RuleOperatorValue.NO_OP;
                    break;
                default:
                    throw 
                        new ManifestFormatException(
                            Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                     vocab,
                                                     "Rule Operator")
                        );
            }
        }

        /// <summary>
        /// Convert the value of this instance in its string representation
        /// </summary>
        /// <returns>string representing this value</returns>
        /// <exception cref="ScormContentPlayerApplicationException">this values Value is not a </exception>
        public override string ToString()
        {
            string valueAsString;

            // 'No Op' normalizes to 'no op', which matches neither NO_OP case, so this label does
            // not parse back. 'Not' does parse back.
            switch (Value) 
            {
                case RuleOperatorValue.NOT:         valueAsString = "Not"; break;
                case RuleOperatorValue.NO_OP:       valueAsString = "No Op"; break;
                default:
                    throw new ScormContentPlayerApplicationException(
                                    Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                             Value,
                                                             "Rule Operator")
                    );
            }

            return valueAsString;
        }
    }

    /// <summary>
    /// Represents ScoreRollupMethod as defined by WSF
    /// </summary>
    [Serializable]
    public struct ScoreRollupMethod
    {
        public ScoreRollupMethodValue Value;
        /// <summary>
        /// Stored unchanged by all three constructors. There is no range check, so zero or a
        /// negative count passes through.
        /// </summary>
        public int NumberOfScoringObjects; // The number of scoring objects within the course

        public ScoreRollupMethod(ScoreRollupMethodValue value, int numScoringObjects)
        {
            Value = value;
            NumberOfScoringObjects = numScoringObjects;
        }

        //This constructor takes an int and converts it to the value enum (if it can)
        public ScoreRollupMethod(int value, int numScoringObjects)
        {
            // NumberOfScoringObjects is assigned only on the valid branch. On the other branch the
            // throw leaves the constructor, so no half-built value is returned.
            if (Enum.IsDefined(typeof (ScoreRollupMethodValue), value))
            {
                Value = (ScoreRollupMethodValue) value;
                NumberOfScoringObjects = numScoringObjects;
            }
            else
            {
                throw
                    new ScormContentPlayerApplicationException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                 value.ToString(),
                                                 "Score Rollup Method")
                    );
            }
        }

        public ScoreRollupMethod(string vocab, int numScoringObjects)
        {
            // The whole phrase must match after trimming and lowercasing. The hyphen in 'non-zero'
            // is required, and 'average score of all units' matches only its own case, not the
            // longer 'with scores' variants.
            string lowerVocab = vocab.ToLowerInvariant().Trim();
            switch (lowerVocab)
            {
                case "score provided by course":
                    Value = ScoreRollupMethodValue.SCORE_PROVIDED_BY_COURSE;
                    break;
                case "average score of all units":
                    Value = ScoreRollupMethodValue.AVERAGE_SCORE_OF_ALL_UNITS;
                    break;
                case "average score of all units with scores":
                    Value = ScoreRollupMethodValue.AVERAGE_SCORE_OF_ALL_UNITS_WITH_SCORES;
                    break;
                case "fixed average":
                    Value = ScoreRollupMethodValue.FIXED_AVERAGE;
                    break;
                case "average score of all units with non-zero scores":
                    Value = ScoreRollupMethodValue.AVERAGE_SCORE_OF_ALL_UNITS_WITH_NONZERO_SCORES;
                    break;
                case "last sco score":
                    Value = ScoreRollupMethodValue.LAST_SCO_SCORE;
                    break;
                default:
                    throw
                        new ManifestFormatException(
                            Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                     vocab,
                                                     "Score Rollup Method")
                        );
            }
            // Runs only after a case matched, because the default branch throws. Every accepted
            // phrase therefore stores the count.
            NumberOfScoringObjects = numScoringObjects;
        }

        /// <summary>
        /// Convert the value of this instance in its string representation
        /// </summary>
        /// <returns>string representing this value</returns>
        /// <exception cref="ScormContentPlayerApplicationException">this values Value is not a </exception>
        public override string ToString()
        {
            string valueAsString;

            // Lowercasing each label gives exactly a phrase the text constructor accepts, for
            // example 'Last SCO Score' becomes 'last sco score', so all six round-trip.
            switch (Value) 
            {
                case ScoreRollupMethodValue.SCORE_PROVIDED_BY_COURSE:                      valueAsString = "Score Provided By Course"; break;
                case ScoreRollupMethodValue.AVERAGE_SCORE_OF_ALL_UNITS:                    valueAsString = "Average Score Of All Units"; break;
                case ScoreRollupMethodValue.AVERAGE_SCORE_OF_ALL_UNITS_WITH_SCORES:        valueAsString = "Average Score Of All Units With Scores"; break;
                case ScoreRollupMethodValue.FIXED_AVERAGE:                                 valueAsString = "Fixed Average"; break;
                case ScoreRollupMethodValue.AVERAGE_SCORE_OF_ALL_UNITS_WITH_NONZERO_SCORES:valueAsString = "Average Score Of All Units With Non-zero Scores"; break;
                case ScoreRollupMethodValue.LAST_SCO_SCORE:                                valueAsString = "Last SCO Score"; break;
                default:
                    throw new ScormContentPlayerApplicationException(
                                    Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                             Value,
                                                             "Score Rollup Method")
                    );
            }

            return valueAsString;
        }
    }

    /// <summary>
    /// Represents ScormTime as defined by WSF
    /// Value should always be in UTC.
    /// </summary>
    [Serializable]
    public struct ScormTime
    {
        //The official representation of the UNDEFINED DateTime value
        public static DateTime UNDEFINED = NullConstants.NullDateTime;

        /// <summary>
        /// UNDEFINED (NullConstants.NullDateTime) marks the absence of a time. ScormTime(DateTime)
        /// stores any other value without converting it.
        /// </summary>
        public System.DateTime Value;
        /// <summary>
        /// Optional free text. The constructors set it to an empty string when no description is
        /// given.
        /// </summary>
        public string Description;

        /// <summary>
        /// Makes a ScormTime that contains the given value. Enforces the fact that undefined should 
        /// never be defined with anything besides MinValue.
        /// </summary>
        /// <param name="utcValue">DateTime value. Should be in UTC.</param>
        public ScormTime(DateTime utcValue)
        {
            // DateTime equality compares ticks only, so only the exact sentinel counts as
            // undefined. A value one tick away is kept as a real time.
            if(utcValue == NullConstants.NullDateTime) { 
                Value = UNDEFINED;
            } else {
                Value = utcValue;
            }
            // A struct constructor must assign every field, so Description is set to an empty
            // string here.
            Description = "";
        }

        /// <summary>
        /// Makes a clone of the given ScormTime
        /// </summary>
        /// <param name="other">ScormTime to make a clone of</param>
        public ScormTime(ScormTime other)
        {
            // Copies the fields one by one, which gives the same result as plain assignment of the
            // struct.
            Value = other.Value;
            Description = other.Description;
        }

        /// <summary>
        /// Makes a ScormTime based on an xml element in the format:
        /// <date>
        ///   <dateTime>[ISO 8601 formatted string]</dateTime>
        ///   <!-- optional: -->
        ///   <description>[string]</description>
        /// </date>
        /// </summary>
        /// <param name="elDate">xml element</param>
        /// <param name="useStrictDateTimeFormat">if true, will throw exception if date is not in RFC3339 format</param>
        public ScormTime(XmlElement elDate, bool useStrictDateTimeFormat)
        {

            //Get the dataTime
            ArrayList dates = XmlFunctions.GetElementsByTagNameList(elDate, "datetime,dateTime");

            // Only the first element returned by the lookup is parsed, and further matches are
            // ignored. When none is returned, the time stays UNDEFINED, but a description can
            // still be read below.
            if(dates.Count > 0) { 
                XmlElement elDateTime = (XmlElement)dates[0];

                string dataTimeValue = XmlFunctions.GetElementText(elDateTime);

                //Try to convert it to a DateTime
                try {
                    // The catch has no filter, so a parse failure of any exception type ends up in
                    // the handler.
                    Value = ParserUtil.GetDateTimeFromString(dataTimeValue, false);
                }
                catch {
                    if(useStrictDateTimeFormat) {
                        // In strict mode the parser's exception is replaced by an application
                        // exception. The raw text passes through LogRedactor.Redact before it is
                        // placed in the message.
                        throw new ScormContentPlayerApplicationException(Implementation.GetString("Invalid ISO8601 formatted date: '{0}'", Logic.Utilities.LogRedactor.Redact(dataTimeValue)));
                    } else {
                        Value = ParserUtil.GetDateTimeFromString(dataTimeValue, false);
                    }
                }
            } else {
                Value = UNDEFINED;
            }
            

            //See if we have a description
            if(XmlFunctions.GetImmediateChildrenByName(elDate, "description").Count > 0)
            {
                //We have a description, so store it
                XmlElement elDescription = (XmlElement)XmlFunctions.GetImmediateChildrenByName(elDate, "description")[0];

                // Taken from the first direct child named description. The child lookup runs
                // twice: once to test the count and once to take the element.
                Description = XmlFunctions.GetElementText(elDescription);
            }
            else
            {
                // Assigned on this branch too, so every path that does not throw leaves both
                // fields set.
                Description = "";
            }
           
        }


        /// <summary>
        /// Constructor that makes a ScormTime from a string representing the time in ISO8601.
        /// </summary>
        /// <param name="isoTimeValue">The value of the ScormTime is represented with this string.</param>
        /// <remarks>
        /// isoTimeValue = "" results in value == ScormTime.UNDEFINED.  Nothing else is supported.
        /// Any exception that results from an attempt to parse isoTimeValue as a DateTime will be
        /// passed along with no special handling.
        /// </remarks>
        public ScormTime(string isoTimeValue)
        {
            // Assigned before the branch, so the field is set whichever way the branch goes.
            Description = "";

            // Both null and empty map to UNDEFINED. Whitespace-only text is not empty and is sent
            // to the parser.
            if(String.IsNullOrEmpty(isoTimeValue))
            {
                Value = UNDEFINED;
            }
            else
            {
                // Any exception from the parser propagates unchanged to the caller.
                Value = ParserUtil.GetDateTimeFromString(isoTimeValue, false);
            }
        }

        /// <summary>
        /// </summary>
        /// <returns>string representing this Time according to the ISO8601 spec.  ScormTime.UNDEFINED becomes ""</returns>
        public override string ToString()
        {
            // Undefined is written as an empty string, the inverse of the string constructor
            // turning empty text into UNDEFINED.
            if(Value == UNDEFINED)
			{
                return "";
			}
			else
            {
                //The format value to use when outputting time in string format.  ISO 8601 format.
                string format = "yyyy-MM-ddTHH:mm:ss.ffZ";

                // The invariant culture keeps the separators fixed whatever the thread culture is.
                // 'T' and 'Z' are copied literally, and 'ff' keeps two fractional digits by
                // truncation, so a time with 123 milliseconds is written with '.12'. Z is appended
                // whatever the DateTime Kind is.
                return Value.ToString(format, CultureInfo.InvariantCulture);
            }
        }

        public string ToNullString()
        {
            if (Value == UNDEFINED)
            {
                // Gives callers null for an undefined time instead of the empty string that
                // ToString produces.
                return null;
            }

            return ToString();
        }
    }

    /// <summary>
    /// Represents ScormType as defined by WSF
    /// </summary>
    [Serializable]
    public struct ScormType
    {
        public ScormTypeValue Value;

        public ScormType(ScormTypeValue value)
        {
            Value = value;
        }

        //This constructor takes an int and converts it to the value enum (if it can)
        public ScormType(int value)
        {
            // Accepts only declared ScormTypeValue members, UNKNOWN included. This is one way to
            // obtain UNKNOWN, since no text maps to it.
            if (Enum.IsDefined(typeof (ScormTypeValue), value))
            {
                Value = (ScormTypeValue) value;
            }
            else
            {
                throw
                    new ScormContentPlayerApplicationException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                 value.ToString(),
                                                 "Scorm Type")
                    );
            }
        }

        public ScormType(string vocab)
        {
            // Besides full words, the single letters 'a', 'j' and 'b' are accepted. 'block' and
            // 'b' both give AGGREGATION, 'sco' and 'a' both give SCO, and only 'asset' gives
            // ASSET.
            string lowerVocab = vocab.ToLowerInvariant().Trim();

            switch (lowerVocab)
            {
                case "sco":
                    Value = ScormTypeValue.SCO;
                    break;
                case "asset":
                    Value = ScormTypeValue.ASSET;
                    break;
                case "block":
                    Value = ScormTypeValue.AGGREGATION;
                    break;
                case "a":
                    Value = ScormTypeValue.SCO;
                    break;
                case "j":
                    Value = ScormTypeValue.OBJECTIVE;
                    break;
                case "b":
                    Value = ScormTypeValue.AGGREGATION;
                    break;
                default:
                    // Unlike most text constructors in this file, unknown text here throws
                    // ScormContentPlayerApplicationException, not ManifestFormatException, so a
                    // caller catching only the latter will not see it.
                    throw
                        new ScormContentPlayerApplicationException(
                            Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                     vocab,
                                                     "Scorm Type")
                        );
            }
        }
        
        /// <summary>
        /// Convert the value of this instance in its string representation
        /// </summary>
        /// <returns>string representing this value</returns>
        /// <exception cref="ScormContentPlayerApplicationException">this values Value is not a </exception>
        public override string ToString() 
        {
            string valueAsString;

            // UNKNOWN has a label but no text that produces it. 'SCO' and 'Asset' parse back after
            // lowercasing, while 'Aggregation', 'Objective' and 'Unknown' match no case and throw.
            switch (Value) 
            {
                case ScormTypeValue.AGGREGATION:    valueAsString = "Aggregation"; break;
                case ScormTypeValue.ASSET:          valueAsString = "Asset"; break;
                case ScormTypeValue.OBJECTIVE:      valueAsString = "Objective"; break;
                case ScormTypeValue.SCO:            valueAsString = "SCO"; break;
                case ScormTypeValue.UNKNOWN:        valueAsString = "Unknown"; break;
                default:
                    throw new ScormContentPlayerApplicationException(
                                    Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                             Value,
                                                             "Scorm Type")
                    );
            }

            return valueAsString;
        }
    }

    /// <summary>
    /// Represents SequencingAction as defined by WSF
    /// </summary>
    [Serializable]
    public struct SequencingAction
    {
        public SequencingActionValue Value;

        public SequencingAction(SequencingActionValue value)
        {
            Value = value;
        }

        //This constructor takes an int and converts it to the value enum (if it can)
        public SequencingAction(int value)
        {
            // A number that names no SequencingActionValue member throws instead of being stored.
            if (Enum.IsDefined(typeof (SequencingActionValue), value))
            {
                Value = (SequencingActionValue) value;
            }
            else
            {
                throw
                    new ScormContentPlayerApplicationException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                 value.ToString(),
                                                 "Sequencing Action")
                    );
            }
        }

        public SequencingAction(string vocab)
        {
            // The text is trimmed and lowercased, but inner spaces are kept. Multi-word actions
            // must be written as one token, such as 'hiddenFromChoice' or 'exitParent'.
            string vocabLower = vocab.ToLowerInvariant().Trim();

            switch (vocabLower)
            {
                case "skip":                   
                    Value = SequencingActionValue.SKIP;
                    break;
                case "disabled":
                    Value = SequencingActionValue.DISABLED;
                    break;
                case "hiddenfromchoice":       
                    Value = SequencingActionValue.HIDDEN_FROM_CHOICE;
                    break;
                case "stopforwardtraversal":   
                    Value = SequencingActionValue.STOP_FORWARD_TRAVERSAL;
                    break;
                case "exitparent":             
                    Value = SequencingActionValue.EXIT_PARENT;
                    break;
                case "exitall":                
                    Value = SequencingActionValue.EXIT_ALL;
                    break;
                case "retry":                  
                    Value = SequencingActionValue.RETRY;
                    break;
                case "retryall":               
                    Value = SequencingActionValue.RETRY_ALL;
                    break;
                case "continue":               
                    Value = SequencingActionValue.CONTINUE;
                    break;
                case "previous":               
                    Value = SequencingActionValue.PREVIOUS;
                    break;
                // Matching is exact, so 'exit' selects only EXIT. 'exitparent' and 'exitall' reach
                // their own cases.
                case "exit":                   
                    Value = SequencingActionValue.EXIT;
                    break;
                default:                       
                    throw 
                        new ManifestFormatException(
                            Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                     vocab,
                                                     "Sequencing Action")
                        );
            }
        }

        /// <summary>
        /// Convert the value of this instance in its string representation
        /// </summary>
        /// <returns>string representing this value</returns>
        /// <exception cref="ScormContentPlayerApplicationException">this values Value is not a </exception>
        public override string ToString()
        {
            string valueAsString;

            switch (Value) 
            {
                // Multi-word labels such as 'Hidden From Choice' or 'Exit Parent' keep their
                // spaces after normalization and do not parse back. Single-word labels such as
                // 'Skip' and 'Retry' do.
                case SequencingActionValue.SKIP:                   valueAsString = "Skip"; break;
                case SequencingActionValue.DISABLED:               valueAsString = "Disabled"; break;
                case SequencingActionValue.HIDDEN_FROM_CHOICE:     valueAsString = "Hidden From Choice"; break;
                case SequencingActionValue.STOP_FORWARD_TRAVERSAL: valueAsString = "Stop Forward Traversal"; break;
                case SequencingActionValue.EXIT_PARENT:            valueAsString = "Exit Parent"; break;
                case SequencingActionValue.EXIT_ALL:               valueAsString = "Exit All"; break;
                case SequencingActionValue.RETRY:                  valueAsString = "Retry"; break;
                case SequencingActionValue.RETRY_ALL:              valueAsString = "Retry All"; break;
                case SequencingActionValue.CONTINUE:               valueAsString = "Continue"; break;
                case SequencingActionValue.PREVIOUS:               valueAsString = "Previous"; break;
                case SequencingActionValue.EXIT:                   valueAsString = "Exit"; break;
                default:
                    throw new ScormContentPlayerApplicationException(
                                    Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                             Value,
                                                             "Sequencing Action")
                    );
            }

            return valueAsString;
        }
    }

    /// <summary>
    /// Represents SequencingCondition as defined by WSF
    /// </summary>
    [Serializable]
    public struct SequencingCondition
    {
        public SequencingConditionValue Value;

        public SequencingCondition(SequencingConditionValue value)
        {
            Value = value;
        }

        //This constructor takes an int and converts it to the value enum (if it can)
        public SequencingCondition(int value)
        {
            // A number that names no SequencingConditionValue member throws instead of being
            // stored.
            if (Enum.IsDefined(typeof (SequencingConditionValue), value))
            {
                Value = (SequencingConditionValue) value;
            }
            else
            {
                throw
                    new ScormContentPlayerApplicationException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                 value.ToString(),
                                                 "Sequencing Condition")
                    );
            }
        }

        public SequencingCondition(string vocab)
        {
            // The text is only lowercased, neither trimmed nor stripped of spaces. ' satisfied'
            // with a leading space, or 'Objective Status Known', reaches the default branch and
            // throws.
            string lVocab = vocab.ToLowerInvariant();
            switch (lVocab)
            {
                case "satisfied":
                    Value = SequencingConditionValue.SATISFIED;
                    break;
                case "objectivestatusknown":
                    Value = SequencingConditionValue.OBJECTIVE_STATUS_KNOWN;
                    break;
                case "objectivemeasureknown":
                    Value = SequencingConditionValue.OBJECTIVE_MEASURE_KNOWN;
                    break;
                // Only the kind of comparison is recorded. This struct has no field for the
                // measure threshold.
                case "objectivemeasuregreaterthan":
                    Value = SequencingConditionValue.OBJECTIVE_MEASURE_GREATER_THAN;
                    break;
                case "objectivemeasurelessthan":
                    Value = SequencingConditionValue.OBJECTIVE_MEASURE_LESS_THAN;
                    break;
                case "completed":
                    Value = SequencingConditionValue.COMPLETED;
                    break;
                case "activityprogressknown":
                    Value = SequencingConditionValue.ACTIVITY_PROGRESS_KNOWN;
                    break;
                case "attempted":
                    Value = SequencingConditionValue.ATTEMPTED;
                    break;
                case "attemptlimitexceeded":
                    Value = SequencingConditionValue.ATTEMPT_LIMIT_EXCEEDED;
                    break;
                case "timelimitexceeded":
                    Value = SequencingConditionValue.TIME_LIMIT_EXCEEDED;
                    break;
                case "outsideavailabletimerange":
                    Value = SequencingConditionValue.OUTSIDE_AVAILABLE_TIME_RANGE;
                    break;
                case "always":
                    Value = SequencingConditionValue.ALWAYS;
                    break;
                default:
                    throw 
                        new ManifestFormatException(
                            Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                     vocab,
                                                     "Sequencing Condition")
                        );
            }
        }

        /// <summary>
        /// Convert the value of this instance in its string representation
        /// </summary>
        /// <returns>string representing this value</returns>
        /// <exception cref="ScormContentPlayerApplicationException">this values Value is not a </exception>
        public override string ToString() 
        {
            string valueAsString;

            // Single-word labels such as 'Satisfied' or 'Always' parse back. Multi-word labels
            // keep their spaces after lowercasing and fail in the text constructor.
            switch (Value) 
            {
                case SequencingConditionValue.SATISFIED:                    valueAsString = "Satisfied"; break;
                case SequencingConditionValue.OBJECTIVE_STATUS_KNOWN:       valueAsString = "Objective Status Known"; break;
                case SequencingConditionValue.OBJECTIVE_MEASURE_KNOWN:      valueAsString = "Objective Measure Known"; break;
                case SequencingConditionValue.OBJECTIVE_MEASURE_GREATER_THAN:valueAsString = "Objective Measure Greater Than"; break;
                case SequencingConditionValue.OBJECTIVE_MEASURE_LESS_THAN:  valueAsString = "Objective Measure Less Than"; break;
                case SequencingConditionValue.COMPLETED:                    valueAsString = "Completed"; break;
                case SequencingConditionValue.ACTIVITY_PROGRESS_KNOWN:      valueAsString = "Activity Progress Known"; break;
                case SequencingConditionValue.ATTEMPTED:                    valueAsString = "Attempted"; break;
                case SequencingConditionValue.ATTEMPT_LIMIT_EXCEEDED:       valueAsString = "Attempt Limit Exceeded"; break;
                case SequencingConditionValue.TIME_LIMIT_EXCEEDED:          valueAsString = "Time Limit Exceeded"; break;
                case SequencingConditionValue.OUTSIDE_AVAILABLE_TIME_RANGE: valueAsString = "Outside Available Time Range"; break;
                case SequencingConditionValue.ALWAYS:                       valueAsString = "Always"; break;
                default:
                    // Reached only when Value holds a number outside the twelve handled members,
                    // for example after a direct field assignment.
                    throw new ScormContentPlayerApplicationException(
                                    Implementation.GetString("The value '{0}' is not a valid {1}.",
                                                             Value,
                                                             "Sequencing Condition")
                    );
            }

            return valueAsString;
        }
    }
}
