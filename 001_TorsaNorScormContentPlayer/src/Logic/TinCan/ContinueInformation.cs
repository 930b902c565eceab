/*
 * Bundles three settable values: a continue token string, the id of the last returned statement,
 * and a StatementQueryObject. Nothing here validates them, and the default constructor leaves all
 * three null.
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan {
    public class ContinueInformation {
        private string continueToken;
        private string lastStatementIdReturned;
        private StatementQueryObject statementQueryObject;

        public string ContinueToken {
            get { return continueToken; }
            set { continueToken = value; }
        }
        
        public string LastStatementIdReturned {
            get { return lastStatementIdReturned; }
            set { lastStatementIdReturned = value; }
        }

        public StatementQueryObject StatementQueryObject {
            get { return statementQueryObject; }
            set { statementQueryObject = value; }
        }

        public ContinueInformation() {}
    }
}
