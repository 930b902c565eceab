using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Class for putting items on and removing items from a message queue.
    /// Subclasses, generally, should be instantiated via <see cref="MessageQueueFactory"/>.
    /// </summary>
    public abstract class MessageQueue
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(MessageQueue));

        public abstract void SubmitEntries(IList<IMessageQueueEntry> entries);

        /// <summary>
        /// The result is keyed by string, so entries are returned as a dictionary rather than an
        /// ordered list.
        /// </summary>
        public abstract IDictionary<string, IMessageQueueEntry> ConsumeEntries(int maxEntries);

        public abstract void Ack(IMessageQueueEntry entry, string details);

        public abstract void Nack(IMessageQueueEntry entry, string details, Exception cause);

        /// <summary>
        /// The default reports zero; queues that can count their entries override this.
        /// </summary>
        public virtual int CountForReporting()
        {
            return 0;
        }

        /// <summary>
        /// The default only logs the event at debug level, including the entry's contents.
        /// </summary>
        public virtual void MarkEvent(IMessageQueueEntry entry, MessageQueueEventType eventType)
        {
            Logger.Debug("Message queue entry " + entry.Contents + " was just " + eventType);
        }
    }
}
