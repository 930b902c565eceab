/*
 * Wraps a failure as an exception that carries a PensError, and the exception's message is the
 * detail text of the given error code.
 */
using System;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Logic {
    public class PensException : Exception {
        PensError error;
        public PensException(PensError.Error pensErrorCode, Exception ex, bool addExceptionMessagesToPensError) : 
            base(PensError.GetInstance(pensErrorCode).Detail, ex) {

            // Joins the message of ex and of each inner exception with " => ", so messages "A"
            // then "B" give "A => B". With no ex the string is empty, which is always the case for
            // the one-argument constructor.
            if(addExceptionMessagesToPensError) {
                StringBuilder sb = new StringBuilder();
                if(ex != null) {
                    sb.Append(ex.Message);
                    Exception inner = ex.InnerException;
                    while(inner != null) {
                        sb.Append(" => " + inner.Message);
                        inner = inner.InnerException;
                    }
                }
                error = new PensError(pensErrorCode, sb.ToString());
            }
            else {
                error = PensError.GetInstance(pensErrorCode);
            }
        }

        public PensException(PensError.Error pensErrorCode, Exception ex) : this(pensErrorCode, ex, true) { }

        public PensException(PensError.Error error) : this(error, null) { }

        public PensError Error {
            get { return error; }
        }
    }
}
