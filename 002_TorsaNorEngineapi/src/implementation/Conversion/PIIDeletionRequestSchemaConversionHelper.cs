/*
 * Converts a v1 PII deletion request to v2 by rebuilding the agents as a list of objects and
 * assigning the learner ids.
 */
using v2Models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	class PIIDeletionRequestSchemaConversionHelper
	{
		public static v2Models.PIIDeletionRequestSchema ToV2(PIIDeletionRequestSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new v2Models.PIIDeletionRequestSchema();

			// The destination gets a fresh list even when the source has no agents, so v2 sees an
			// empty list rather than null.
			dest.Agents = new System.Collections.Generic.List<object>();
			// Agents may be absent; elements are copied only when present.
			for (var i=0; src.Agents != null && i<src.Agents.Count; ++i) 
			{
				dest.Agents.Add(src.Agents[i]);
			}
			dest.LearnerIds= src.LearnerIds;

			return dest;
		}
	}
}
