using System;

namespace TorsaNor.ScormContentPlayer.Util.Streaming {
    /// <summary>
    /// A fixed-size ring of bytes: Write appends at the tail, Read/Peek/Skip take from the head.
    /// </summary>
    public class CircularBuffer {
        private readonly byte[] ring;
        private int head;
        private int count;

        public CircularBuffer(int capacity) {
            ring = new byte[capacity];
        }

        public int Count {
            get { return count; }
        }

        public bool Empty {
            get { return count == 0; }
        }

        /// <summary>
        /// Appends the first length bytes of data; throws when they don't fit.
        /// </summary>
        public void Write(byte[] data, int length) {
            if (length > ring.Length - count) {
                throw new InvalidOperationException("The circular buffer is full");
            }
            int tail = (head + count) % ring.Length;
            int firstPart = Math.Min(length, ring.Length - tail);
            Buffer.BlockCopy(data, 0, ring, tail, firstPart);
            Buffer.BlockCopy(data, firstPart, ring, 0, length - firstPart);
            count += length;
        }

        /// <summary>
        /// Copies up to wanted bytes into the start of buff without taking them; returns how many.
        /// </summary>
        public int Peek(byte[] buff, int wanted) {
            int n = Math.Min(wanted, count);
            int firstPart = Math.Min(n, ring.Length - head);
            Buffer.BlockCopy(ring, head, buff, 0, firstPart);
            Buffer.BlockCopy(ring, 0, buff, firstPart, n - firstPart);
            return n;
        }

        public int Read(byte[] buff, int wanted) {
            int n = Peek(buff, wanted);
            return Skip(n);
        }

        public int Skip(int wanted) {
            int n = Math.Min(wanted, count);
            head = (head + n) % ring.Length;
            count -= n;
            return n;
        }
    }
}
