/*
 * Builds the suggestion lists for learner search. Each static method reads one kind of record and
 * turns every row into a Datum subclass. Each subclass holds a display value and a token list that
 * starts with fixed kind keywords and the raw name, followed by the words Tokenize extracts. Site
 * configuration picks the source for resources: when learning-site resources are enabled, Files
 * and Links return empty lists and VideoResources and Documents query resources, and when disabled
 * the reverse happens. For courses, e-learning courses, videos and documents, description words
 * are added only when the configuration favours search results over search performance.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Legacy;
using System.Data.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.Learner.Models
{
	public class LearnerSearchModel : LegacyLearnerAppModel
	{
		/// <summary>
		/// Base of every search item: value is the text shown for a match and tokens are the
		/// strings it can be matched by; subclasses add record ids and a fixed type label that
		/// tells kinds apart in a mixed list.
		/// </summary>
		public class Datum
		{
			public string value;
			public List<string> tokens;
		}

		public class EventDatum : Datum
		{
			public int eventId;
			/// <summary>
			/// Holds the start time already shifted to the user's time zone and formatted as text,
			/// not a DateTime.
			/// </summary>
			public string date;
			public string title;
			public string location;
			public string type = "event";
		}

		public class CourseDatum : Datum
		{
			public int courseId;
			public string prefixAndNumber;
			public string title;
			public string type = "course";
		}

		public class VideoCourseDatum : Datum
		{
			public int courseId;
			public string prefixAndNumber;
			public string title;
			public string type = "videocourse";
		}

		public class FileDatum : Datum
		{
			public int courseId;
			public int attachmentId;
			/// <summary>
			/// Copied from the attachment row's TrainingCourseContentVersionID column.
			/// </summary>
			public int contentVersionId;
			public string courseName;
			public string displayName;
			public string fileName;
			public string type = "file";
		}

		public class LinkDatum : Datum
		{
			public int courseId;
            public int attachmentId;
            public int contentVersionId;
            public string courseName;
			public string displayName;
			/// <summary>
			/// The attachment's ExternalContentUrl, present because links are the rows flagged as
			/// external content.
			/// </summary>
			public string url;
			public string type = "link";
		}

		public class AudienceDatum : Datum
		{
			public int audienceId;
			public string type = "audience";
		}

		public class TagDatum : Datum
		{
			public int tagId;
			public string type = "tag";
		}

		public class SponsorDatum : Datum
		{
			public int sponsorId;
			public string type = "sponsor";
		}

		public class PlanDatum : Datum
		{
			public int planId;
			public string type = "plan";
		}

		public class CreditDatum : Datum
		{
			public int creditId;
			public string type = "credit";
		}

		public class VideoDatum : Datum
		{
			public int resourceId;
			public string type = "video";
		}

		public class DocumentDatum : Datum
		{
			public int resourceId;
			public string type = "document";
		}
				
		/// <summary>
		/// Lists the user's future events for their preferred office location, one EventDatum per
		/// row, in start-time order, with the title as value and words of the title and description
		/// as tokens.
		/// </summary>
		public static List<EventDatum> Events(User u)
		{
			CalendarEvents e = new CalendarEvents();
			DataView dv = e.RetrieveFutureDetailsForUser(u.ID, u.PreferredOfficeLocationID).Tables[0].DefaultView;
			// Sorting the view on the stored StartTime makes the loop emit rows chronologically;
			// the later OrderBy is stable, so events whose formatted times parse equal keep this
			// order.
			dv.Sort = "StartTime";
			List<EventDatum> events = new List<EventDatum>();
		
			foreach (DataRowView dr in dv)
			{
				// Kind keywords and the full title come first, so a query for "e:", "event" or the
				// exact title matches every event of that kind or name.
				List<string> tokens = new List<string>(new string[] { "e:", "event:", "event", "events", dr["Title"].ToString() });
				tokens.AddRange(Tokenize(dr["Title"].ToString()));
				tokens.AddRange(Tokenize(dr["Description"].ToString()));

				// Location appends the localized AndOnline resource text to the office name only
				// when both physical and virtual meeting flags are true; with either flag false it
				// is just the office name.
				EventDatum d = new EventDatum
				{
					eventId = dr["CalendarEventID"].ToInt(),
					title = dr["Title"].ToString(),
					date = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(u.ssTimeZone, dr["StartTime"].ToDateTime())),
					location = dr["PhysicalMeetingEnabled"].ToBool() && dr["VirtualMeetingEnabled"].ToBool() ? string.Format("{0} {1}", dr["OfficeLocation"], DataUtils.GetGlobalResource("AndOnline")) : dr["OfficeLocation"].ToString(),
					value = dr["Title"].ToString(),
					tokens = tokens,
				};
				events.Add(d);
			}

            //sort again, because we convert the string to DateTime object
            events = events.OrderBy(ed =>  ed.date.ToDateTime(DateTime.UtcNow)).ToList();
            return events;
		}

		/// <summary>
		/// Lists courses for platform code "I", passed to the query as given, with the full name as
		/// value.
		/// </summary>
		public static List<CourseDatum> Courses()
		{
			TrainingCourses tc = new TrainingCourses();
			DataSet ds = tc.RetrieveForLearnerSearch("I");
			List<CourseDatum> courses = new List<CourseDatum>();

			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				// Full name and title go in raw, but only the full name is split into words; the
				// title's words are matched only through the full name.
				List<string> tokens = new List<string>(new string[] { "c:", "course:", "course", "courses", dr["FullName"].ToString(), dr["Title"].ToString() });
				tokens.AddRange(Tokenize(dr["FullName"].ToString()));
                // A new SystemConfiguration is built and its flag read for every row; when the
                // flag is set, description words join the tokens, making each list larger.
                var systemConfig = new SystemConfiguration();

                if (systemConfig.LearningSite_OptimizeSearchResultOverSearchPerformance)
                {
                    tokens.AddRange(Tokenize(dr["Description"].ToString()));
                }

                CourseDatum datum = new CourseDatum
				{
					courseId = dr["ID"].ToInt(),
					prefixAndNumber = dr["Label"].ToString(),
					title = dr["Title"].ToString(),
					value = dr["FullName"].ToString(),
					tokens = tokens
				};
				courses.Add(datum);
			}

			return courses;
		}

        /// <summary>
        /// Get the courses with courseplatform: e-learning
        /// </summary>
        /// <returns></returns>
        public static List<VideoCourseDatum> VideoCourses()
        {
            TrainingCourses tc = new TrainingCourses();
            // Same query and token rules as Courses, differing only in the platform code and
            // keywords.
            DataSet ds = tc.RetrieveForLearnerSearch("E"); // E: E-learning
            List<VideoCourseDatum> courses = new List<VideoCourseDatum>();

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // The "vc"/"vcourse" keywords are distinct from the plain course keywords, so a
                // query for "course" does not pick up these items by keyword.
                List<string> tokens = new List<string>(new string[] { "vc:", "vcourse:", "vcourse", "vcourses", dr["FullName"].ToString(), dr["Title"].ToString() });
                tokens.AddRange(Tokenize(dr["FullName"].ToString()));
                var systemConfig = new SystemConfiguration();

                if (systemConfig.LearningSite_OptimizeSearchResultOverSearchPerformance)
                {
                    tokens.AddRange(Tokenize(dr["Description"].ToString()));
                }

                VideoCourseDatum datum = new VideoCourseDatum
                {
                    courseId = dr["ID"].ToInt(),
                    prefixAndNumber = dr["Label"].ToString(),
                    title = dr["Title"].ToString(),
                    value = dr["FullName"].ToString(),
                    tokens = tokens
                };
                courses.Add(datum);
            }

            return courses;
        }

        /// <summary>
        /// Lists course attachments that are not external content, sorted by display name, or an
        /// empty list when learning-site resources are enabled; VideoResources and Documents use
        /// the opposite test, so only one of the two groups is filled.
        /// </summary>
        public static List<FileDatum> Files()
		{
            if (new SystemConfiguration().isEnabledLearningSiteResources)
            {
                return new List<FileDatum>();
            }

			TrainingCourseFileAttachments tcfa = new TrainingCourseFileAttachments();
			DataView dv = tcfa.RetrieveForAllCourses(true, "", false, false).Tables[0].DefaultView;
			dv.Sort = "DisplayName";
			// Links runs the same query with IsExternalContent = 1, so a row with 0 lands here and
			// a row with 1 lands in Links.
			dv.RowFilter = "[IsExternalContent] = 0";
			List<FileDatum> files = new List<FileDatum>();

			foreach (DataRowView dr in dv)
			{
				// Display name and course name are raw tokens; display name, file name and course
				// name are also split into words.
				List<string> tokens = new List<string>(new string[] { "f:", "file:", "file", "files", dr["DisplayName"].ToString(), dr["CourseName"].ToString() });
				tokens.AddRange(Tokenize(dr["DisplayName"].ToString()));
				tokens.AddRange(Tokenize(dr["FileName"].ToString()));
				tokens.AddRange(Tokenize(dr["CourseName"].ToString()));

				FileDatum datum = new FileDatum
				{
					attachmentId = dr["ID"].ToInt(),
					courseId = dr["TrainingCourseID"].ToInt(),
					contentVersionId = dr["TrainingCourseContentVersionID"].ToInt(),
					courseName = dr["CourseName"].ToString(),
					displayName = dr["DisplayName"].ToString(),
					fileName = dr["FileName"].ToString(),
					value = dr["DisplayName"].ToString(),
					tokens = tokens
				};
				files.Add(datum);
			}

			return files;
		}

		/// <summary>
		/// Lists external-content attachments as links, sorted by display name, under the same
		/// resources switch as Files.
		/// </summary>
		public static List<LinkDatum> Links()
		{
            if (new SystemConfiguration().isEnabledLearningSiteResources)
            {
                return new List<LinkDatum>();
            }

			TrainingCourseFileAttachments tcfa = new TrainingCourseFileAttachments();
			DataView dv = tcfa.RetrieveForAllCourses(true, "", false, false).Tables[0].DefaultView;
			dv.Sort = "DisplayName";
			dv.RowFilter = "[IsExternalContent] = 1";
			List<LinkDatum> links = new List<LinkDatum>();

			foreach (DataRowView dr in dv)
			{
				// The URL is a raw token, so typing the full link matches the item.
				List<string> tokens = new List<string>(new string[] { "l:", "link:", "link", "links", dr["ExternalContentUrl"].ToString(), dr["DisplayName"].ToString(), dr["CourseName"].ToString() });
				tokens.AddRange(Tokenize(dr["DisplayName"].ToString()));
				tokens.AddRange(Tokenize(dr["FileName"].ToString()));
				tokens.AddRange(Tokenize(dr["CourseName"].ToString()));

				LinkDatum datum = new LinkDatum
				{
					attachmentId = dr["ID"].ToInt(),
					courseId = dr["TrainingCourseID"].ToInt(),
                    contentVersionId = dr["TrainingCourseContentVersionID"].ToInt(),
                    courseName = dr["CourseName"].ToString(),
					displayName = dr["DisplayName"].ToString(),
					url = dr["ExternalContentUrl"].ToString(),
					value = dr["DisplayName"].ToString(),
					tokens = tokens
				};
				links.Add(datum);
			}

			return links;
		}

		/// <summary>
		/// Lists audiences referenced for the learner, with the name as both value and raw token.
		/// </summary>
		public static List<AudienceDatum> Audiences(int userID)
		{
			IEnumerable<Audiences_GetReferencedForLearnerResult> audiences = BrasaRa.DataObjects.Audiences.GetReferencedAudiencesForLearner(userID, false);
			List<AudienceDatum> data = new List<AudienceDatum>();
			foreach (Audiences_GetReferencedForLearnerResult audience in audiences)
			{
				List<string> tokens = new List<string>(new string[] { "a:", "audience:", "audience", "audiences", audience.Name.ToString() });
				tokens.AddRange(Tokenize(audience.Name));
				// Description can be null or empty; Tokenize then adds nothing.
				tokens.AddRange(Tokenize(audience.Description));
				AudienceDatum d = new AudienceDatum
				{
					audienceId = audience.ID.ToInt(),
					value = audience.Name,
					tokens = tokens
				};
				data.Add(d);
			}
			return data;
		}

		/// <summary>
		/// Same shape as Audiences, built from the tags referenced for the learner.
		/// </summary>
		public static List<TagDatum> Tags(int userID)
		{
			IEnumerable<Tags_GetReferencedForLearnerResult> tags = BrasaRa.DataObjects.Tags.GetReferencedTagsForLearner(userID, false);
			List<TagDatum> data = new List<TagDatum>();
			foreach (Tags_GetReferencedForLearnerResult tag in tags)
			{
				List<string> tokens = new List<string>(new string[] { "t:", "tag:", "tag", "tags", tag.Name });
				tokens.AddRange(Tokenize(tag.Name));
				tokens.AddRange(Tokenize(tag.Description));
				TagDatum d = new TagDatum
				{
					tagId = tag.ID.ToInt(),
					value = tag.Name,
					tokens = tokens
				};
				data.Add(d);
			}
			return data;
		}

		/// <summary>
		/// Sponsors come from department records, so the keywords cover both the sponsor and
		/// department spellings.
		/// </summary>
		public static List<SponsorDatum> Sponsors(int userID)
		{
			IEnumerable<Departments_GetReferencedForLearnerResult> sponsors = Departments.GetReferencedDepartmentsForLearner(userID, false);
			List<SponsorDatum> data = new List<SponsorDatum>();
			foreach (Departments_GetReferencedForLearnerResult sponsor in sponsors)
			{
				List<string> tokens = new List<string>(new string[] { "s:", "sponsor:", "sponsor", "sponsors", "d:", "department:", "department", "departments", sponsor.Name });
				tokens.AddRange(Tokenize(sponsor.Name));
				// An empty description is skipped, leaving only name-based tokens.
				if (!sponsor.Description.IsNullOrEmpty())
				{
					tokens.AddRange(Tokenize(sponsor.Description));
				}
				SponsorDatum d = new SponsorDatum
				{
					sponsorId = sponsor.ID.ToInt(),
					value = sponsor.Name,
					tokens = tokens
				};
				data.Add(d);
			}
			return data;
		}

		/// <summary>
		/// Learning plans returned for this user's search, keyed by ID with Name as value.
		/// </summary>
		public static List<PlanDatum> Plans(int userID)
		{
			TrainingLearningPlans tlp = new TrainingLearningPlans();
			DataSet ds = tlp.RetrieveForLearnerSearch(userID);
			List<PlanDatum> plans = new List<PlanDatum>();

			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				List<string> tokens = new List<string>(new string[] { "p:", "plan:", "plan", "plans", dr["Name"].ToString() });
				tokens.AddRange(Tokenize(dr["Name"].ToString()));
				tokens.AddRange(Tokenize(dr["Description"].ToString()));

				PlanDatum datum = new PlanDatum
				{
					planId = dr["ID"].ToInt(),
					value = dr["Name"].ToString(),
					tokens = tokens
				};
				plans.Add(datum);
			}

			return plans;
		}

		public static List<CreditDatum> Credits(int userID)
		{
			RegulatoryAgencyCredits rac = new RegulatoryAgencyCredits();
			DataSet ds = rac.GetReferencedCreditsForLearner(userID, false, false);
			List<CreditDatum> credits = new List<CreditDatum>();

			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				// Credit name, agency description and credit description all contribute words, so
				// a credit can be found by its agency.
				List<string> tokens = new List<string>(new string[] { "cr:", "credit:", "credit", "credits", dr["Name"].ToString() });
				tokens.AddRange(Tokenize(dr["Name"].ToString()));
				tokens.AddRange(Tokenize(dr["AgencyDescription"].ToString()));
				tokens.AddRange(Tokenize(dr["CreditDescription"].ToString()));

				CreditDatum datum = new CreditDatum
				{
					creditId = dr["CreditID"].ToInt(),
					value = dr["Name"].ToString(),
					tokens = tokens
				};
				credits.Add(datum);
			}

			return credits;
		}

		/// <summary>
		/// Lists resources of type "v" as video items, or an empty list unless learning-site
		/// resources are enabled.
		/// </summary>
		public static List<VideoDatum> VideoResources()
		{
			if (!new SystemConfiguration().isEnabledLearningSiteResources)
			{
				return new List<VideoDatum>();
			}

			Resources r = new Resources();
			DataSet ds = r.RetrieveForLearnerSearch("v");
			List<VideoDatum> resources = new List<VideoDatum>();

			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				List<string> tokens = new List<string>(new string[] { "v:", "video:", "video", "videos", dr["DisplayName"].ToString() });
				tokens.AddRange(Tokenize(dr["DisplayName"].ToString()));
                var systemConfig = new SystemConfiguration();

                if (systemConfig.LearningSite_OptimizeSearchResultOverSearchPerformance)
                {
                    tokens.AddRange(Tokenize(dr["Description"].ToString()));
                }

                VideoDatum datum = new VideoDatum
				{
					resourceId = dr["ID"].ToInt(),
					value = dr["DisplayName"].ToString(),
					tokens = tokens
				};
				resources.Add(datum);
			}

			return resources;
		}

		/// <summary>
		/// Lists resources of type "d" as document items, under the same switch and token rules as
		/// VideoResources.
		/// </summary>
		public static List<DocumentDatum> Documents()
		{
			if (!new SystemConfiguration().isEnabledLearningSiteResources)
			{
				return new List<DocumentDatum>();
			}

			Resources r = new Resources();
			DataSet ds = r.RetrieveForLearnerSearch("d");
			List<DocumentDatum> resources = new List<DocumentDatum>();

			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				// "do:" is used because "d:" is already a sponsor keyword.
				List<string> tokens = new List<string>(new string[] { "do:", "document:", "document", "documents", dr["DisplayName"].ToString() });
				tokens.AddRange(Tokenize(dr["DisplayName"].ToString()));
                var systemConfig = new SystemConfiguration();

                if (systemConfig.LearningSite_OptimizeSearchResultOverSearchPerformance)
                {
                    tokens.AddRange(Tokenize(dr["Description"].ToString()));
                }

                DocumentDatum datum = new DocumentDatum
				{
					resourceId = dr["ID"].ToInt(),
					value = dr["DisplayName"].ToString(),
					tokens = tokens
				};
				resources.Add(datum);
			}

			return resources;
		}

		/// <summary>
		/// Returns no tokens for null or empty text. Otherwise it strips anything from a "&lt;" to
		/// the nearest "&gt;", splits on the listed separators, adds the space-only pieces and
		/// removes exact, case-sensitive duplicates. For example, "Intro to C#-101 (Online)" yields
		/// Intro, to, C#, 101 and Online, then C#-101 and (Online) from the space split.
		/// </summary>
		private static IEnumerable<string> Tokenize(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return new string[] { };
			}

			// Remove tags
			text = Regex.Replace(text, "<.*?>", string.Empty);

			// Get internal tokens
			char[] toks = new char[] { ' ', '\'', '-', '.', ',', '\t', '\r', '\n', '(', ')', ':', ';' };
			// RemoveEmptyEntries drops the empty pieces between adjacent separators, such as the
			// comma and space in ", ".
			List<string> tokens = text.Split(toks, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();

			// Get whole string tokens
			tokens.AddRange(text.Split(new char[] { ' ' }));

			// Return distinct values
			return tokens.Distinct();
		}
	}
}
