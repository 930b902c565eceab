using System.Xml.Serialization;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// Holds one page of statements returned by a statements query, plus the link or token used to
    /// fetch the next page.
    /// </summary>
    public class StatementsResult
    {
        private string __continueToken;
        /// <summary>
        /// An array of {@link Statement} objects returned by queries to {server}/statements.
        /// </summary>
        private Statement[] statements = new Statement[] { };
        /// <summary>
        /// If this value is array length is greater than the limit used in the query, will return this with a URL that 
        /// can be used to retrieve the Statements in the cursor state at the time the request was made.
        /// </summary>
        private string more;

        /// <summary>
        /// If this is non-null, it specifies additional attachment data that should be stored and made accessible 
        /// for Statement Immutability compliance.
        /// </summary>
        private System.Collections.Generic.List<AttachmentData> __attachments;
/// <summary>
/// Specifies whether the outgoing "more" links should include the authentication token included in the request, or
/// should not be included in the response.
/// </summary>
        private bool __includeMoreLink;
        private NullableDateTime __consistentThrough;

        public StatementsResult()
        {
        }

        /// <summary>
        /// Copies only Statements, the continue token and More; attachments, the include-more-link
        /// flag and the consistent-through time stay at their defaults. The statements array is
        /// shared with the source rather than copied.
        /// </summary>
        public StatementsResult(StatementsResult other)
        {
            Statements = other.Statements;
            __ContinueToken = other.__ContinueToken;
            More = other.More;
        }

        /// <summary>
        /// Starts as an empty array, so a new result reports zero statements instead of null,
        /// unless a caller assigns null.
        /// </summary>
        public Statement[] Statements
        {
            get { return statements; }
            set { statements = value; }
        }

        public string More
        {
            get { return more; }
            set { more = value; }
        }

        public string __ContinueToken
        {
            get { return __continueToken; }
            set { __continueToken = value; }
        }

        public System.Collections.Generic.List<AttachmentData> __Attachments
        {
            get { return __attachments; }
            set { __attachments = value; }
        }

        public bool __IncludeMoreLink
        {
            get { return __includeMoreLink; }
            set { __includeMoreLink = value; }
        }

        /// <summary>
        /// Null until set; the other constructor never carries it over.
        /// </summary>
        public NullableDateTime __ConsistentThrough
        {
            get { return __consistentThrough; }
            set { __consistentThrough = value; }
        }
    }
}
