/*
 * Wraps a MultipleDocumentIdHashes as an IN BINARY parameter whose value is a two-element array
 * holding the current and alternate hashes, and keeps the original object in Hashes.
 */
using System;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Base.Documents
{
    public class MultipleIdHashesParameter : OperatingSPParam
    {
        public MultipleDocumentIdHashes Hashes { get; private set; }

        public MultipleIdHashesParameter(String name, MultipleDocumentIdHashes hashes)
            : base(name, new byte[][] { hashes.current, hashes.alternate }, SPParamType.BINARY,
                OperatingParamType.IN)
        {
            Hashes = hashes;
        }
    }
}
