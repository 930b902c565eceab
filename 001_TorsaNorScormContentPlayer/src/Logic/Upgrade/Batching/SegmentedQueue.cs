/*
 * A FIFO queue divided into named segments. Producers open a back segment with StartNewSegment,
 * enqueue into it, and close it with FinalizeBackSegment. Consumers dequeue from the front segment
 * and may move to the next segment only once the front one is finalized and empty. All segments,
 * including the open back segment, live in _queuedSegments, and the front segment is always its
 * head. No front segment is selected until AdvanceFrontSegment is first called, and Count sums
 * items across all segments.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching
{
    public class SegmentedQueue<T>
    {
        private class Segment<S>
        {
            public Segment(string name)
            {
                Name = name;
                SegmentQueue = new Queue<S>();
                Finalized = false;
            }

            public string Name { get; private set; }

            public bool Finalized { get; set; }

            public Queue<S> SegmentQueue { get; private set; }
        }

        public SegmentedQueue()
        {
            Count = 0;
            _queuedSegments = new Queue<Segment<T>>();
        }

        public int Count { get; private set; }

        public int SegmentCount { get { return _queuedSegments.Count; } }

        /// <summary>
        /// A null back segment means no segment is open for enqueueing; a null front segment means
        /// none is selected for dequeueing.
        /// </summary>
        private Segment<T> _backSegment;
        private Segment<T> _frontSegment;
        private readonly Queue<Segment<T>> _queuedSegments;

        public string FrontSegmentName
        {
            get { return _frontSegment == null ? null : _frontSegment.Name; }
        }

        public bool IsFrontSegmentSelected { get { return _frontSegment != null;  } }

        public bool FrontSegmentHasItems
        {
            get { return IsFrontSegmentSelected && _frontSegment.SegmentQueue.Count != 0; }
        }

        public T Dequeue()
        {
            if (!IsFrontSegmentSelected)
            {
                throw new InvalidOperationException("Cannot dequeue without selecting a front segment");
            }

            // An empty front segment makes Queue.Dequeue throw InvalidOperationException, and
            // Count is left unchanged.
            T item = _frontSegment.SegmentQueue.Dequeue();
            Count--;
            return item;
        }

        public bool CanAdvanceFrontSegment
        {
            get
            {
                // && binds tighter than ||, so this is true when no front segment is selected, or
                // when the front segment is both empty and finalized.
                return !IsFrontSegmentSelected || !FrontSegmentHasItems && _frontSegment.Finalized;
            }
        }

        /// <summary>
        /// Worked example: with segments A and B queued and none selected, the first call only
        /// peeks and selects A. The next call, once A is finalized and drained, dequeues A and
        /// selects B. Past the last segment it returns null, and a later call picks up any segment
        /// started since.
        /// </summary>
        public string AdvanceFrontSegment()
        {
            if(IsFrontSegmentSelected)
            {
                if(!_frontSegment.Finalized)
                {
                    throw new InvalidOperationException("Cannot advance front segment; segment not yet finalized.");
                }
                if (FrontSegmentHasItems)
                {
                    throw new InvalidOperationException("Cannot advance front segment when current front segment has items.");
                }

                _queuedSegments.Dequeue();
            }

            _frontSegment = _queuedSegments.Count > 0 ? _queuedSegments.Peek() : null;

            return FrontSegmentName;
        }

        public void Enqueue(T item)
        {
            // Enqueueing requires an open back segment, which exists only between StartNewSegment
            // and FinalizeBackSegment or Clear.
            if (IsBackSegmentFinalized)
            {
                throw new InvalidOperationException("Tried to enqueue an item, but all segments are finalized");
            }

            _backSegment.SegmentQueue.Enqueue(item);
            Count++;
        }

        public string BackSegmentName { get { return _backSegment == null ? null : _backSegment.Name; } }

        public bool IsBackSegmentFinalized { get { return _backSegment == null; } }

        public void FinalizeBackSegment()
        {
            if(_backSegment != null)
            {
                _backSegment.Finalized = true;
                _backSegment = null;
            }
        }

        public void StartNewSegment(string segmentName)
        {
            // The current back segment is finalized first, so at most one segment is ever open.
            FinalizeBackSegment();

            _backSegment = new Segment<T>(segmentName);
            _queuedSegments.Enqueue(_backSegment);
        }

        /// <summary>
        /// Count is reset here, so it is zero after clearing.
        /// </summary>
        public void Clear()
        {
            FinalizeBackSegment();
            _backSegment = null;
            _frontSegment = null;
            _queuedSegments.Clear();
            Count = 0;
        }
    }
}
