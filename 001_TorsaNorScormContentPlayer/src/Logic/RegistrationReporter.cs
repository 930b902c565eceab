/*
 * Builds registration report XML by appending strings to a StringBuilder, so the element order is
 * exactly the order of the Append calls. getRegistrationReportXml picks between two reports: a
 * short course summary taken from the RegistrationSummary, or an activity report. The activity
 * report walks the package's learning object tree from its first entry, matches each node to the
 * registration's activity by item identifier, and recurses into children, all writing into one
 * shared builder. The full-detail variant adds objectives and run-time data for each activity.
 * Small helpers turn typed values into escaped name/value elements and write MinValue sentinels as
 * empty.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Schema;

using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic
{
	public class RegistrationReporter
	{
		/// <summary>
		/// Should return valid Xml per registration_report.xsd, version 4.
		/// </summary>
		/// <param name="regId">Registration to get report for</param>
		/// <param name="externalConfig">Current external configuration</param>
		/// <param name="format">Format of the report</param>
		/// <returns>Valid Xml per corresponding xsd for the RegistrationReport format.</returns>
		public static string getRegistrationReportXml(ExternalRegistrationId regId, ExternalConfiguration externalConfig, ReportFormat format)
		{
			// ACTIVITY_SUMMARY and FULL_DETAIL share one builder that differs only by the
			// fullReport flag; every other value, including COURSE_SUMMARY, falls through to the
			// course summary.
			if (format.Value.Equals(ReportFormatValue.ACTIVITY_SUMMARY))
			{
				return GetActivityReportXml(regId, false, externalConfig);
			}
			else if (format.Value.Equals(ReportFormatValue.FULL_DETAIL))
			{
				return GetActivityReportXml(regId, true, externalConfig);
			}
			else
			{
				return GetRegSummaryXml(regId, externalConfig);
			}
		}

		private static string GetRegSummaryXml(ExternalRegistrationId regId, ExternalConfiguration externalConfig)
		{
			RegistrationSummary summary = ScormEngineManager.Implementation.GetRegistrationSummary(regId, externalConfig);
			Completion comp = summary.CompletionStatus;
			Success succ = summary.SuccessStatus;
			long timeInMillis = summary.TotalSecondsTracked;
			bool scoreIsKnown = summary.ScoreIsKnown;
			double score = summary.Score;

			// A known score goes through getFormattedScore, so 85 is written as "85"; an unknown
			// score is the literal text "unknown".
			string scoreStr = scoreIsKnown ? getFormattedScore(score) : "unknown";

			System.Text.StringBuilder winXml = new System.Text.StringBuilder();
			winXml.Append("<registrationreport format=\"course\" regid=\"" + regId.GetCachedScormRegistrationId()
											   + "\" instanceid=\"" + regId.InstanceId + "\">");

			// Status enum names are lowercased, e.g. Completion.COMPLETE is written as "complete".
			winXml.Append("<complete>" + comp.ToString().ToLowerInvariant() + "</complete>");
			winXml.Append("<success>" + succ.ToString().ToLowerInvariant() + "</success>");
			winXml.Append("<totaltime>" + timeInMillis.ToString() + "</totaltime>");
			winXml.Append("<score>" + scoreStr + "</score>");

			winXml.Append("</registrationreport>");

			return winXml.ToString();
		}

		private static string GetActivityReportXml(ExternalRegistrationId regId, bool fullReport, ExternalConfiguration externalConfig)
		{
			// The package supplies the learning object tree and the standard, and the registration
			// supplies the activities and global objectives. The learner is read only in the full
			// report's static section.
			ExternalPackageId extPackageId = Integration.Implementation.GetExternalPackageIdFromExternalRegId(regId, externalConfig, true);
			Package package = ScormEngineManager.Implementation.GetPackage(extPackageId, externalConfig);
			Registration reg = ScormEngineManager.Implementation.GetRegistration(regId, externalConfig);
			Learner learner = regId.GetLearnerInformation(externalConfig);

			// Grab the root, only one LearningObject has no parent
			LearningObject root = package.LearningObjects[0];

			System.Text.StringBuilder winXml = new System.Text.StringBuilder();

			// The format attribute is "full" or "activity", the same words ReportFormat parses
			// from its vocabulary constructor.
			String format = fullReport ? "full" : "activity";
			winXml.Append("<registrationreport format=\"" + format + "\" regid=\"" + regId.GetCachedScormRegistrationId()
											   + "\" instanceid=\"" + regId.InstanceId + "\">");

			// Every activity element, nested as in the tree, is appended before the global
			// objectives, so the globals element follows the root activity.
			getActivityReportXmlRecursive(root, package.LearningStandard.IsScorm2004(), reg, learner, fullReport, winXml);

			// When the registration has no global objectives, the globals element is left out
			// entirely rather than written empty.
			if (reg.GlobalObjectives.Length > 0)
			{
				winXml.Append("<globals>");
				foreach (GlobalObjective obj in reg.GlobalObjectives)
				{
					winXml.Append("<objective id=\"" + xmlEncode(obj.Identifier) + "\">");
					winXml.Append(getBoolNameValueXmlElement("measurestatus", obj.MeasureStatus));
					winXml.Append(getDoubleNameValueXmlElement("normalizedmeasure", obj.NormalizedMeasure));
					winXml.Append(getBoolNameValueXmlElement("progressstatus", obj.ProgressStatus));
					winXml.Append(getBoolNameValueXmlElement("satisfiedstatus", obj.SatisfiedStatus));
					winXml.Append("</objective>");
				}
				winXml.Append("</globals>");
			}

			winXml.Append("</registrationreport>");

			return winXml.ToString();
		}

		/// <summary>
		/// Writes one activity element for lo, then recurses into each child inside a children
		/// element, all into the shared xml builder; the caller opens and closes the
		/// registrationreport element around it.
		/// </summary>
		private static void getActivityReportXmlRecursive(LearningObject lo, bool isScorm2004, Registration reg, Learner learner, bool fullReport, System.Text.StringBuilder xml)
		{
			Activity activity = getActivityFromLearningObject(reg, lo);
			ActivityObjective obj = activity.GetPrimaryObjective();

			bool progress = activity.AttemptProgressStatus;
			bool comp = activity.AttemptCompletionStatus;
			// Completion is UNKNOWN unless progress is known; otherwise the completion flag
			// chooses COMPLETE or INCOMPLETE, e.g. progress true and comp false gives
			// "incomplete".
			Completion completion = progress ? (comp ? Completion.COMPLETE : Completion.INCOMPLETE) : Completion.UNKNOWN;

			bool ostatus = obj.ProgressStatus;
			bool osat = obj.SatisfiedStatus;
			// Success follows the same pattern from the primary objective: no progress status
			// gives UNKNOWN, otherwise the satisfied flag chooses PASSED or FAILED.
			Success success = ostatus ? (osat ? Success.PASSED : Success.FAILED) : Success.UNKNOWN;

			bool mstatus = obj.MeasureStatus;
			double normalizedMeasure = obj.NormalizedMeasure;

			// Only SCORM 2004 4th edition registrations get a completion_amount element, and only
			// in the full report.
			bool SCORM2004_4th = reg.Package.LearningStandard.Value == LearningStandardValue.SCORM_2004_4TH_EDITION;

			xml.Append("<activity id=\"" + xmlEncode(activity.ItemIdentifier) + "\">");
			xml.Append(getStringNameValueXmlElement("title", lo.Title));
			xml.Append(getStringNameValueXmlElement("success", success.ToString().ToLowerInvariant()));
			xml.Append(getStringNameValueXmlElement("complete", completion.ToString().ToLowerInvariant()));
			xml.Append(getIntNameValueXmlElement("attempts", activity.ActivityAttemptCount));

			// The summary form writes only time and score. Time stays empty when the activity has
			// no run-time data, and score is "unknown" without a known measure.
			if(!fullReport) {
				string time = "";
				if (activity.RunTime != null) {
					time = activity.RunTime.TotalTimeTracked.ToCmiString();
				}
				string score = mstatus ? getFormattedScore(normalizedMeasure) : "unknown";
				xml.Append(getStringNameValueXmlElement("time", time));
				xml.Append(getStringNameValueXmlElement("score", score));
			}
			else {
				if (SCORM2004_4th) {
					// The amount becomes text through string concatenation, so it uses the current
					// culture and is not rounded.
					string completionAmount = activity.AttemptCompletionAmountStatus ? activity.AttemptCompletionAmount + "" : "unknown";
					xml.Append(getStringNameValueXmlElement("completion_amount", completionAmount));
				}
				xml.Append(getBoolNameValueXmlElement("suspended", activity.Suspended));

				xml.Append("<objectives>");
				foreach (ActivityObjective o in activity.ActivityObjectives)
				{
					// The primary attribute is the result of o == obj against the objective from
					// GetPrimaryObjective, and a bool concatenated into a string gives "True" or
					// "False", not the lowercase used by getBoolNameValueXmlElement.
					xml.Append("<objective id=\"" + xmlEncode(o.Identifier) + "\" primary=\"" + (o == obj) + "\">");
					xml.Append(getBoolNameValueXmlElement("measurestatus", o.MeasureStatus));
					xml.Append(getDoubleNameValueXmlElement("normalizedmeasure", o.NormalizedMeasure));
					xml.Append(getBoolNameValueXmlElement("progressstatus", o.ProgressStatus));
					xml.Append(getBoolNameValueXmlElement("satisfiedstatus", o.SatisfiedStatus));
					xml.Append("</objective>");
				}
				xml.Append("</objectives>");

				// Everything under runtime, including the static section, is skipped when the
				// activity has no run-time record.
				if (activity.RunTime != null)
				{
					ActivityRunTime rt = activity.RunTime;

					xml.Append("<runtime>");

					xml.Append(getNameValueXmlElement("completion_status", rt.CompletionStatus));
					xml.Append(getNameValueXmlElement("credit", rt.Credit.Value));
					xml.Append(getNameValueXmlElement("entry", rt.Entry.Value));
					xml.Append(getNameValueXmlElement("exit", rt.Exit.Value));

					xml.Append("<learnerpreference>");
					xml.Append(getDoubleNameValueXmlElement("audio_level", rt.AudioLevel));
					xml.Append(getStringNameValueXmlElement("language", rt.LanguagePreference));
					xml.Append(getDoubleNameValueXmlElement("delivery_speed", rt.DeliverySpeed));
					xml.Append(getIntNameValueXmlElement("audio_captioning", rt.AudioCaptioning));
					xml.Append("</learnerpreference>");

					// Binary string fields pass through getXmlSafeBinaryString, which maps null to
					// an empty string before xmlEncode escapes the element text.
					xml.Append(getStringNameValueXmlElement("location", getXmlSafeBinaryString(rt.Location)));
					xml.Append(getNameValueXmlElement("mode", rt.Mode.Value));
					xml.Append(getDoubleNameValueXmlElement("progress_measure", rt.ProgressMeasure));
					xml.Append(getDoubleNameValueXmlElement("score_scaled", rt.ScoreScaled));
					xml.Append(getDoubleNameValueXmlElement("score_raw", rt.ScoreRaw));
					xml.Append(getDoubleNameValueXmlElement("score_min", rt.ScoreMin));
					xml.Append(getDoubleNameValueXmlElement("score_max", rt.ScoreMax));
					xml.Append(getStringNameValueXmlElement("total_time", rt.TotalTime.ToCmiString()));
					xml.Append(getStringNameValueXmlElement("timetracked", rt.TotalTimeTracked.ToCmiString()));
					xml.Append(getNameValueXmlElement("success_status", rt.SuccessStatus.Value));

					xml.Append("<suspend_data>");
					// Suspend data is wrapped in CDATA and not passed through xmlEncode; a null
					// value gives an empty CDATA section.
					xml.Append("<![CDATA[" + getXmlSafeBinaryString(rt.SuspendData) + "]]>");
					xml.Append("</suspend_data>");

					xml.Append("<comments_from_learner>");
					foreach (ActivityRunTimeComment c in rt.Comments)
					{
						xml.Append("<comment>");
						xml.Append(getStringNameValueXmlElement("value", getXmlSafeBinaryString(c.Comment)));
						xml.Append(getStringNameValueXmlElement("location", getXmlSafeBinaryString(c.Location)));
						xml.Append(getStringNameValueXmlElement("date_time", c.Timestamp));
						xml.Append("</comment>");
					}
					xml.Append("</comments_from_learner>");

					xml.Append("<comments_from_lms>");
					foreach (ActivityRunTimeComment c in rt.CommentsFromLMS)
					{
						xml.Append("<comment>");
						xml.Append(getStringNameValueXmlElement("value", getXmlSafeBinaryString(c.Comment)));
						xml.Append(getStringNameValueXmlElement("location", getXmlSafeBinaryString(c.Location)));
						xml.Append(getStringNameValueXmlElement("date_time", c.Timestamp));
						xml.Append("</comment>");
					}
					xml.Append("</comments_from_lms>");

					xml.Append("<interactions>");
					foreach (ActivityRunTimeInteraction i in rt.Interactions)
					{
						xml.Append("<interaction id=\"" + xmlEncode(i.Id) + "\">");
						xml.Append(getNameValueXmlElement("type", i.Type.Value));
						xml.Append("<objectives>");
						// Interaction objective ids and correct responses are written as
						// attributes of empty elements, each escaped with xmlEncode.
						foreach (string o in i.Objectives)
						{
							xml.Append("<objective id=\"" + xmlEncode(o) + "\" />");
						}
						xml.Append("</objectives>");
						xml.Append(getNameValueXmlElement("timestamp", i.Timestamp));
						xml.Append("<correct_responses>");
						foreach (string r in i.CorrectResponses)
						{
							xml.Append("<response id=\"" + xmlEncode(r) + "\" />");
						}
						xml.Append("</correct_responses>");
						xml.Append(getDoubleNameValueXmlElement("weighting", i.Weighting));
						xml.Append(getStringNameValueXmlElement("learner_response", getXmlSafeBinaryString(i.LearnerResponse)));
						xml.Append(getNameValueXmlElement("result", i.Result));
						xml.Append(getStringNameValueXmlElement("latency", i.Latency.ToCmiString()));
						xml.Append(getStringNameValueXmlElement("description", getXmlSafeBinaryString(i.Description)));
						xml.Append("</interaction>");
					}
					xml.Append("</interactions>");

					xml.Append("<objectives>");
					foreach (ActivityRunTimeObjective o in rt.Objectives)
					{
						xml.Append("<objective id=\"" + xmlEncode(o.Identifier) + "\">");
						xml.Append(getDoubleNameValueXmlElement("score_scaled", o.ScoreScaled));
						xml.Append(getDoubleNameValueXmlElement("score_min", o.ScoreMin));
						xml.Append(getDoubleNameValueXmlElement("score_raw", o.ScoreRaw));
						xml.Append(getDoubleNameValueXmlElement("score_max", o.ScoreMax));
						xml.Append(getNameValueXmlElement("success_status", o.SuccessStatus));
						xml.Append(getNameValueXmlElement("completion_status", o.CompletionStatus));
						xml.Append(getDoubleNameValueXmlElement("progress_measure", o.ProgressMeasure));
						// A description equal to BinaryString.NULL is written as an empty element.
						xml.Append(getStringNameValueXmlElement("description", o.Description == BinaryString.NULL ? "" : getXmlSafeBinaryString(o.Description)));
						xml.Append("</objective>");
					}
					xml.Append("</objectives>");

					xml.Append("<static>");
					// The static section reads authored values from the learning object plus the
					// learner's id and name, the name being first and last name joined by one
					// space.
					xml.Append(getDoubleNameValueXmlElement("completion_threshold", lo.CompletionThreshold));
					xml.Append(getStringNameValueXmlElement("launch_data", lo.DataFromLms));
					xml.Append(getStringNameValueXmlElement("learner_id", learner.Id));
					xml.Append(getStringNameValueXmlElement("learner_name", learner.FirstName + " " + learner.LastName));
					xml.Append(getStringNameValueXmlElement("max_time_allowed", lo.MaxTimeAllowed.ToCmiString()));
					if (isScorm2004)
					{
						// For SCORM 2004 the passing score comes from the primary sequencing
						// objective: its MinNormalizedMeasure when the objective is satisfied by
						// measure, 1.0 when that measure is the double.MinValue sentinel, and an
						// empty element when there is no primary objective or it is not satisfied
						// by measure.
						SequencingObjective seqObj = lo.SequencingData.PrimaryObjective;
						if (seqObj != null && seqObj.SatisfiedByMeasure)
						{
							if (seqObj.MinNormalizedMeasure != double.MinValue) 
							{
								xml.Append(getDoubleNameValueXmlElement("scaled_passing_score", seqObj.MinNormalizedMeasure));
							} 
							else 
							{
								xml.Append(getDoubleNameValueXmlElement("scaled_passing_score", 1.0));
							}
						}
						else
						{
							xml.Append(getStringNameValueXmlElement("scaled_passing_score", ""));
						}
					}
					else
					{
						// Other standards write the mastery score, which
						// getDoubleNameValueXmlElement turns into an empty element if it is
						// double.MinValue.
						xml.Append(getDoubleNameValueXmlElement("scaled_passing_score", lo.MasteryScore));
					}
					// An Undefined time limit action is written empty; any other value uses its
					// ToString form without lowercasing.
					xml.Append(getStringNameValueXmlElement("time_limit_action",
						lo.TimeLimitAction.Value == TimeLimitActionValue.Undefined ?
						"" : lo.TimeLimitAction.ToString()));
					xml.Append("</static>");
					xml.Append("</runtime>");
				}
			}

			// The children element is always written, empty for a leaf, and children are emitted
			// in the order of lo.Children.
			xml.Append("<children>");
			foreach (LearningObject child in lo.Children)
			{
				getActivityReportXmlRecursive(child, isScorm2004, reg, learner, fullReport, xml);
			}
			xml.Append("</children>");
			xml.Append("</activity>");
		}

		/// <summary>
		/// Ampersands are replaced first, because replacing them later would turn the entities made
		/// for the other characters into text such as "&amp;amp;lt;". Null becomes an empty string.
		/// </summary>
		private static string xmlEncode(string str)
		{
			if (str == null)
			{
				return "";
			}
			return str.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
		}

		/// <summary>
		/// Linear search of the registration's activities by item identifier using Equals; the
		/// first match wins, and null is returned when none matches.
		/// </summary>
		private static Activity getActivityFromLearningObject(Registration reg, LearningObject lo)
		{
			foreach (Activity a in reg.Activities)
			{
				if (a.ItemIdentifier.Equals(lo.ItemIdentifier))
				{
					return a;
				}
			}
			return null;
		}

		private static String getFormattedScore(double score)
		{
			// double.MinValue marks an unset score and becomes an empty string. No format provider
			// is passed, so the pattern uses the current culture's decimal separator.
			if (score == double.MinValue)
			{
				return "";
			}
			// The pattern "###.##" formats zero as an empty string, so that case is written as "0";
			// 0.5 gives ".5", with at most two decimal places.
			string formatted = score.ToString("###.##");
			return formatted == "" ? "0" : formatted;
		}

		/// <summary>
		/// Used for enums and other objects: getValueString lowercases the text, so a value whose
		/// ToString is "Browse" becomes "browse", and xmlEncode then escapes it.
		/// </summary>
		private static String getNameValueXmlElement(string name, object value)
		{
			return "<" + name + ">" + xmlEncode(getValueString(value)) + "</" + name + ">";
		}

		private static String getDoubleNameValueXmlElement(string name, double value)
		{
			// double.MinValue is the unset sentinel and gives an empty element. Other values use
			// ToString in the current culture, e.g. 0.8 gives "0.8" where the separator is a
			// period.
			string winValue = value == double.MinValue ? "" : value.ToString();
			return "<" + name + ">" + xmlEncode(winValue) + "</" + name + ">";
		}

		private static String getIntNameValueXmlElement(string name, int value)
		{
			// int.MinValue is treated as unset and written as an empty element.
			string winValue = value == int.MinValue ? "" : value.ToString();
			return "<" + name + ">" + xmlEncode(winValue) + "</" + name + ">";
		}

		private static String getBoolNameValueXmlElement(string name, bool value)
		{
			// Lowercasing turns "True" into "true" and "False" into "false".
			string winValue = value.ToString().ToLowerInvariant();
			return "<" + name + ">" + xmlEncode(winValue) + "</" + name + ">";
		}

		private static String getStringNameValueXmlElement(string name, string value)
		{
			string winValue = value == null ? "" : value;
			return "<" + name + ">" + xmlEncode(winValue) + "</" + name + ">";
		}

		private static string getXmlSafeBinaryString(BinaryString binStr)
		{
			return binStr == null ? "" : binStr.ToXmlSafeString();
		}

		private static string getValueString(object value)
		{
			if (value == null)
			{
				return "";
			}
			// Arrays become a comma list: {A, B} builds ", a, b", TrimStart removes the leading
			// comma and Trim the space, giving "a, b"; an empty array gives an empty string.
			if (value is object[])
			{
				object[] obs = (object[])value;
				string str = "";

				foreach (object o in obs)
				{
					str += ", " + o.ToString().ToLowerInvariant();
				}

				return str.TrimStart(",".ToCharArray()).Trim();
			}
			return value.ToString().ToLowerInvariant();
		}
	}
}
