/*
 * Defines two value carriers for document storage. One holds a current and an alternate hash as
 * byte arrays. The other holds fetched rows together with a multiple-id-hashes parameter.
 */
using Newtonsoft.Json.Linq;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Base.Documents
{
    public struct MultipleDocumentIdHashes
    {
        public byte[] current;
        public byte[] alternate;
    }

    public struct GetDocumentRowsResult
    {
        public DbRow[] Rows;
        public MultipleIdHashesParameter IdMultipleHashParameter;
    }
}
