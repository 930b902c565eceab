/*
 * Decompresses lz-string data. Each public entry turns one input character into a number and says
 * which bit to read first. Decompress then reads variable-width codes from those bits, lowest bit
 * first, and rebuilds the text from a dictionary of strings that grows as it goes. Codes 0 and 1
 * bring in a new 8-bit or 16-bit character, code 2 ends the stream, and higher codes name
 * dictionary entries.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// Decompression of the lz-string formats the player uses to compress runtime posts
    /// ("comp": UTF-16 form, "comp2": base64 form).
    /// </summary>
    public static class LZString
    {
        private const string Base64Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=";

        public static string DecompressFromBase64(string input)
        {
            if (input == null) return "";
            if (input.Length == 0) return null;
            // Each character's value is its position in the alphabet, and a reset value of 32
            // takes six bits from it, starting at the high bit.
            return Decompress(input.Length, 32, index => Base64Alphabet.IndexOf(input[index]));
        }

        public static string DecompressFromUTF16(string input)
        {
            if (input == null) return "";
            if (input.Length == 0) return null;
            // Characters are offset by 32 and carry 15 bits each, read downward from the 16384
            // bit.
            return Decompress(input.Length, 16384, index => input[index] - 32);
        }

        private static string Decompress(int length, int resetValue, Func<int, int> getNextValue)
        {
            // The three placeholders take codes 0 to 2, so the first real entry gets code 3 and
            // every list index equals its code.
            var dictionary = new List<string> { "0", "1", "2" };
            // Codes start three bits wide. When enlargeIn reaches zero, it becomes 2 to the power
            // of the old width and the width grows by one; for example, after four additions width
            // 3 becomes 4, with eight more additions to go.
            int enlargeIn = 4;
            int numBits = 3;
            var result = new StringBuilder();

            int dataVal = getNextValue(0);
            int dataPosition = resetValue;
            int dataIndex = 1;

            Func<int, int> readBits = bitCount =>
            {
                int bits = 0;
                int maxpower = 1 << bitCount;
                int power = 1;
                while (power != maxpower)
                {
                    int resb = dataVal & dataPosition;
                    dataPosition >>= 1;
                    if (dataPosition == 0)
                    {
                        dataPosition = resetValue;
                        dataVal = dataIndex < length ? getNextValue(dataIndex++) : 0;
                    }
                    // The first bit read lands in bit 0. With a first value of 16 (binary 010000)
                    // and reset 32, readBits(2) reads 0 and then 1 and returns 2, which ends the
                    // stream at once.
                    bits |= (resb > 0 ? 1 : 0) * power;
                    power <<= 1;
                }
                return bits;
            };

            string c;
            switch (readBits(2))
            {
                case 0:
                    c = ((char)readBits(8)).ToString();
                    break;
                case 1:
                    c = ((char)readBits(16)).ToString();
                    break;
                default:
                    return "";
            }
            dictionary.Add(c);
            string w = c;
            result.Append(c);

            while (true)
            {
                if (dataIndex > length)
                {
                    return "";
                }
                int code = readBits(numBits);
                switch (code)
                {
                    case 0:
                        dictionary.Add(((char)readBits(8)).ToString());
                        code = dictionary.Count - 1;
                        enlargeIn--;
                        break;
                    case 1:
                        dictionary.Add(((char)readBits(16)).ToString());
                        code = dictionary.Count - 1;
                        enlargeIn--;
                        break;
                    case 2:
                        return result.ToString();
                }

                if (enlargeIn == 0)
                {
                    enlargeIn = 1 << numBits;
                    numBits++;
                }

                string entry;
                if (code < dictionary.Count)
                {
                    entry = dictionary[code];
                }
                else if (code == dictionary.Count)
                {
                    // A code one past the dictionary's end names the entry that is being built
                    // now, which is w plus its own first character.
                    entry = w + w[0];
                }
                else
                {
                    return null;
                }
                result.Append(entry);

                // Each step adds the previous string plus the first character of the current one,
                // which keeps this dictionary in step with the compressor's.
                dictionary.Add(w + entry[0]);
                enlargeIn--;
                w = entry;

                if (enlargeIn == 0)
                {
                    enlargeIn = 1 << numBits;
                    numBits++;
                }
            }
        }
    }
}
