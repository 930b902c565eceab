/*
 * Pairs a queue identifier with the Type of its entries, both fixed at construction.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic {
    public class MessageQueueDefinition {
        public readonly string QueueId;
        public readonly Type EntryType;

        public MessageQueueDefinition(string queueId, Type entryType) {
            QueueId = queueId;
            EntryType = entryType;
        }
    }
}
