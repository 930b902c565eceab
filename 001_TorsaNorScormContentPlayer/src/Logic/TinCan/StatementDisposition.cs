/*
 * Carries one xAPI statement through filtering, together with the registration, package details
 * and learner chosen for it. MayUpdateRegistration starts true, and the other properties start
 * null until they are set.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
	public class StatementDisposition
	{
		public StatementDisposition(V10_Statement statement)
		{
			Statement = statement;
		    MayUpdateRegistration = true;
		}

		public V10_Statement Statement { get; private set; }
		public ExternalRegistrationId Registration { get; set; }
		public bool MayUpdateRegistration { get; set; }

		public StatementDispositionPackageInfo PackageInfo { get; set; }
		public Learner Learner { get; set; }
	}

    public class StatementDispositionPackageInfo
    {
        public ExternalPackageId ExternalId { get; set; }
        public String Title { get; set; }
        public String ActivityId { get; set; }
    }
}
