/*
 * Maps loosely written SCORM vocabulary terms, such as ones with underscores, spaces or other
 * casing, to their camel-case spelling by fuzzy-matching against a lowercased copy of the list.
 */
using System;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
namespace TorsaNor.ScormContentPlayer.Logic
{
	public class ScormStrings
	{
		private static String[] vocab = new String[] {
		  "satisfied", "notSatisfied","objectiveStatusKnown", "objectiveMeasureKnown", "objectiveMeasureGreaterThan", "objectiveMeasureLessThan", "completed", "activityProgressKnown",
		  "attempted", "attemptLimitExceeded", "timeLimitExceeded", "outsideAvailableTimeRange", "always", "skip", "disabled",
		  "hiddenFromChoice", "stopForwardTraversal", "exitParent", "exitAll", "retry", "retryAll", "continue", "previous", "exit"
		};

		/// <summary>
		/// Built lazily on the first FindBestMatch call and kept at the same indexes as vocab.
		/// </summary>
		private static String[] lowerVocab = null;

		/// <summary>
		/// Finds closest match in vocab for given search term
		/// </summary>
		/// <param name="search">string to search for</param>
		/// <returns>Closest matching string</returns>
		public static String FindBestMatch(String search)
		{
			if (lowerVocab == null)
			{
				lowerVocab = new String[vocab.Length];
				for (int i = 0; i < vocab.Length; i++)
				{
					lowerVocab[i] = vocab[i].ToLowerInvariant();
				}
			}

			// Underscores and spaces are stripped before lowercasing, so "Not_Satisfied" is
			// compared as "notsatisfied".
			search = search.Replace("_", "").Replace(" ", "");

			int newSearchWord = ParsingFunctions.FindBestMatch(search.ToLowerInvariant(), lowerVocab);
			// A -1 result becomes an empty string; any other index maps back into vocab to return
			// the original casing.
			if (newSearchWord == -1)
			{
				return "";
			}
			return vocab[newSearchWord];
		}
	}
}
