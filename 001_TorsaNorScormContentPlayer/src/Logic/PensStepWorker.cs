/*
 * Defines a PENS retry decision, a holder for the command a step is collecting, and a periodic
 * worker that runs one PENS step. PensShouldRetry pairs an action with a retry time and refuses a
 * retry that has no time. PensStepWorker builds its worker name from the processor, step and
 * instance, then on each DoWork call rewrites that name and passes it with the step to
 * PensManagerFactory.ProcessStep.
 */
using System;
using System.Xml.Serialization;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class PensShouldRetry
    {
        PensShouldRetryAction action;

        /// <summary>
        /// Passes Constants.NullDateTime as the time, so calling this with the retry action throws
        /// from the two-argument constructor.
        /// </summary>
        public PensShouldRetry(PensShouldRetryAction action) : this(action, Constants.NullDateTime) { }
        DateTime retryAfter = Constants.NullDateTime;
        public PensShouldRetry(PensShouldRetryAction action, DateTime retryAfter) 
        {
            // Only the retry action needs a real time; every other action may keep the null time.
            if (retryAfter == Constants.NullDateTime && action == PensShouldRetryAction.retry)
            {
                throw new ArgumentException("Retry specified but retry after time was not specified");
            }
            this.retryAfter = retryAfter;
            this.action = action;
        }

        /// <summary>
        /// Get whether this request should be retried
        /// </summary>
        public PensShouldRetryAction Action
        {
            get
            {
                return action;
            }
        }

        /// <summary>
        /// If retry, get the time when the retry should occur
        /// </summary>
        public DateTime RetryAfter
        {
            get
            {
                return retryAfter;
            }
        }

        public override string ToString()
        {
            if (action == PensShouldRetryAction.retry)
            {
                // Retry decisions print their time; other actions print only their enum name.
                return "Retry after " + retryAfter;
            }
            return action.ToString();
        }

    }

    public class PensStepInfo
    {
        PensCommand collectRequest;

        public PensStepInfo(PensCommand collectRequest)
        {
            this.collectRequest = collectRequest;
        }

        public PensCommand CollectRequest
        {
            get { return collectRequest; }
            set { collectRequest = value; }
        }

        public virtual string Warnings
        {
            // Empty here; subclasses can override it to report warnings.
            get { return ""; }
        }
    }

    public class PensStepWorker : Worker
    {
        PensInternalStep step;
        int instance;

        public PensStepWorker(PensInternalStep step, int instance, String processor)
            : base(GetWorkerInterval(), processor + "_PENS_" + step + (instance == 0 ? "" : "_" + instance), false)
        {
            this.step = step;
            this.instance = instance;
        }

        private static int GetWorkerInterval()
        {
            // Int32.Parse throws if the configured interval is not an integer.
            return Int32.Parse(Integration.Implementation.GetConfigurationSetting("Pens_Worker_Interval", "1000"));
        }

        public override bool DoWork()
        {
            // Replacing "_PENS_" with "_" turns "A_PENS_X_2" into "A_X_2", which becomes the
            // processor argument.
            string processor = Id.Replace("_PENS_", "_");
            return PensManagerFactory.ProcessStep(step, processor);
        }


    }
}
