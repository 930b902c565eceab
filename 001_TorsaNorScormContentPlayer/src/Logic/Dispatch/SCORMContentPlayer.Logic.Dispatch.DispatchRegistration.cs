/*
 * A mutable record that links a dispatch and a learner to a registration, together with its
 * dispatch type, database ID and last UTC update time.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.Dispatch
{
    public class DispatchRegistration
    {
        public string DatabaseId { get; set; }
        public string DispatchId { get; set; }
        public string LearnerId { get; set; }
        public ExternalRegistrationId RegistrationId { get; set; }
        public DispatchType DispatchType { get; set; }
        public DateTime UpdatedDateUtc { get; set; }	
    }
}
