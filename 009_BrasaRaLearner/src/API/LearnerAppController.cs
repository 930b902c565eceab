/*
 * Returns a new legacy learner app model; the class is marked with the CamelCasingOptOut
 * attribute.
 */
using System.Web.Http;
using BrasaRa.DataObjects.Legacy;

namespace BrasaRa.Learner.API
	{
	[CamelCasingOptOut]
	public class LearnerAppController : _ApiControllerBase
		{
		public LegacyLearnerAppModel Get()
			{
			return new LegacyLearnerAppModel();
			}
		}
	}
