/*
 * Wraps an SSPPersistenceValue that can come from the enum, an int, or the manifest words learner,
 * course and session, and ToString writes back the same lowercase word. A bad int throws
 * ScormContentPlayerApplicationException and bad text throws ManifestFormatException.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct SSPPersistence
    {
        public SSPPersistenceValue Value;
        public SSPPersistence(SSPPersistenceValue value)
        {
            Value = value;
        }

        /// <summary>
        /// Rejects any int the enum does not define, so Value never holds an unnamed number from
        /// this path.
        /// </summary>
        public SSPPersistence(int value)
        {
            if(Enum.IsDefined(typeof(SSPPersistenceValue), value))
            {
                Value = (SSPPersistenceValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.ToString(), "SSP Persistence Value"));
            }
        }

        /// <summary>
        /// Case and surrounding whitespace are ignored, so "  Course " maps to COURSE; any other
        /// word, including an empty string, throws ManifestFormatException.
        /// </summary>
        public SSPPersistence(string vocab)
        {
            // learner
            // course
            // session
            switch(vocab.ToLowerInvariant().Trim())
            {
                case "learner": Value = SSPPersistenceValue.LEARNER;
                    break;
                case "course": Value = SSPPersistenceValue.COURSE;
                    break;
                case "session": Value = SSPPersistenceValue.SESSION;
                    break;
                default: throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "SSP Persistence Value"));
            }
        }

        /// <summary>
        /// The output matches the constructor's accepted words exactly, so parsing the result gives
        /// back the same Value.
        /// </summary>
        public override string ToString()
        {
            switch(Value)
            {
                case SSPPersistenceValue.LEARNER:
                    return "learner";
                case SSPPersistenceValue.COURSE:
                    return "course";
                case SSPPersistenceValue.SESSION:
                    return "session";
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", Value, "SSP Persistence Value"));
            }
        }
    }

}
