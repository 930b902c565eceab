/*
 * Provides a polling loop for background work. DoRun drains DoWork until it returns false, then
 * sleeps SleepTimeout milliseconds before polling again, and repeats until ShouldStop becomes
 * true. Subclasses supply DoWork and may react to failures through HandleException. ShouldStop and
 * IsPaused are volatile, so another thread can set them while the loop runs. A paused worker keeps
 * sleeping and checking for a stop without calling DoWork.
 */
using System;
using System.Threading;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public abstract class Worker : AbstractRunnable
    {
        #region Configuration

        /// <summary>
        /// Milliseconds between stop checks while sleeping, so a stop request is noticed within
        /// about 200 ms even with a long SleepTimeout.
        /// </summary>
        private const int CheckForStopRequestTimout = 200;

        #endregion

        #region Instance Variables

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Worker));

        private long _pollCount;
        private DateTime _started;
        private readonly bool _pauseOnError;

        #endregion

        #region Constructor

        protected Worker(int sleepTimeout, string id, bool pauseOnError)
        {
            // Name starts empty so DisplayName falls back to Id alone.
            Name = "";
            SleepTimeout = sleepTimeout;
            Id = id;
            _pauseOnError = pauseOnError;
        }

        protected Worker(int sleepTimeout, string id)
            : this(sleepTimeout, id, true)
        {
        }

        #endregion

        #region Template/Hook Methods

        public abstract bool DoWork();

        #endregion

        #region Main loop

        public override void DoRun()
        {
            //Sometimes, this fails for bizarre reasons, so wrap in try block so worker doesn't die
            try
            {
                _started = DateTime.Now;
                Logger.DebugFormat("{0} has started", Id);
                _pollCount = 0;
            }
            catch { }

            while (!ShouldStop)
            {
                if (!IsPaused)
                {
                    try
                    {
                        // call DoWork until it returns false or until it has 
                        // to wait (as determined by some of the implementing class)
                        while (DoWork()) 
                        { 
                            // empty loop block 
                        }
                        // Counts completed polls, not DoWork calls; a poll ended by an exception
                        // is not counted.
                        _pollCount++;

                    }
                    catch (Exception e)
                    {
                        // With pausing on, nothing in this loop clears IsPaused, so the worker
                        // stays idle until code outside it sets the flag back to false.
                        if(_pauseOnError) {
                            Logger.Debug("Pausing worker " + DisplayName);
                            IsPaused = true;
                        }

                        Logger.Error("Exception in worker: " + DisplayName, e);
                        HandleException(e);
                    }
                }

                // Example: with SleepTimeout 10, one 200 ms sleep overshoots the deadline, so each
                // cycle lasts at least 200 ms. With 1000, it takes five sleeps.
                var shouldSleepUntil = DateTime.Now.AddMilliseconds(SleepTimeout);
                while (!ShouldStop && DateTime.Now < shouldSleepUntil)
                {
                    // check the shouldStop variable after every CheckForStopRequestTimeOut and only after sleep timeout
                    Thread.Sleep(CheckForStopRequestTimout);
                }
            }

            // Logged once, after the loop exits because ShouldStop became true.
            Logger.DebugFormat("{0} is ending after polling {1} times since starting at {2}", Id, _pollCount, _started);

        }

        protected virtual void HandleException(Exception ex)
        {
        }

        #endregion

        #region Properties

        private volatile bool _shouldStop;
        public virtual bool ShouldStop
        {
            get { return _shouldStop; }
            set { _shouldStop = value; }
        }

        private volatile bool _isPaused;
        public bool IsPaused
        {
            get { return _isPaused; }
            set { _isPaused = value; }
        }

        public int SleepTimeout { get; private set; }

        public string Id { get; private set; }

        public string Name { get; set; }

        public string DisplayName
        {
            get
            {
                // Example: Name "Upgrader" with Id "3" gives "Upgrader(3)"; an empty Name gives
                // just "3".
                return !String.IsNullOrEmpty(Name) ? Name + "(" + Id + ")" : Id;
            }
        }

        #endregion
    }
}
