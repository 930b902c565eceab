/*
 * Groups statement dispositions by a string key. Each value holds its dispositions list, a flag
 * for whether the registration still needs to be created, and the registration ID, which is taken
 * from the first disposition.
 */
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public class StatementBatchDisposition : Dictionary<string, StatementDispositionsForReg>
    {
    }

    public class StatementDispositionsForReg
    {
        public StatementDispositionsForReg()
        {
            this.Dispositions = new List<StatementDisposition>();
        }

        public List<StatementDisposition> Dispositions { get; private set; }

        public bool RegistrationToBeCreated { get; set; }

        public ExternalRegistrationId Registration { 
            get
            {
                // Reading Registration with no dispositions, or with a null registration on the
                // first one, throws InvalidOperationException. Only the first entry is consulted.
                if (this.Dispositions.Count < 1 || this.Dispositions[0].Registration == null)
                {
                    throw new System.InvalidOperationException("StatementDispositionsForReg must be populated with dispositions, and the registration in those dispositions must match the serialized ID used in the wrapping StatementBatchDisposition");
                }
                return this.Dispositions[0].Registration;
            }
        }
    }
}
