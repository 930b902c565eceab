/*
 * Updates the learning site's output cache ID and returns the value read right after the update.
 */
using System.Web.Http;

namespace BrasaRa.Learner.API
	{
	public class OutputCachingController : _ApiControllerBase
		{
		[HttpGet]
		public int UpdateCacheID()
			{
            DataObjects.OutputCache.UpdateLearningSiteCacheID();

		    return DataObjects.OutputCache.LearningSiteCacheID;
			}
		}
	}
