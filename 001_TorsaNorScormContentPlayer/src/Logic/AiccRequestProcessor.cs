/*
 * Turns an AiccRequest into an AiccResponse by dispatching on its command string. GETPARAM builds
 * INI-style text with [core], [core_lesson], [core_vendor], [objectives_status] and [student_data]
 * sections from the activity's runtime state. PUTPARAM, PUTINTERACTIONS, PUTOBJECTIVES and EXITAU
 * parse the posted AiccData into the same RunTime fields. Each of those four handlers, and
 * GETPARAM when tracking, then calls PersistUpdatedActivity, which wraps rolled-up activities in a
 * RunTimeData XML document, may add registration status and a RuntimeLog of events, and hands it
 * to Delivery.Implementation.PersistRuntimeData. Process has to be the entry point, because it
 * logs the request and stamps the activity start time before any handler runs. A field that fails
 * to parse is collected and the rest is still saved, while an exception outside those per-field
 * guards ends the handler with result code 1.
 */
#region

using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Web;
using System.Xml;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// All members are static, so the processor keeps no state of its own between requests; each
    /// call works only on the AiccRequest passed in and the objects it reaches.
    /// </summary>
    [Serializable]
    public class AiccRequestProcessor
    {
        /// <summary>
        /// One logger shared by every request handled by this class.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(AiccRequestProcessor));

        /// <summary>
        /// Command names compared against AiccRequest.Command. Process's switch uses matching
        /// string literals, while PersistUpdatedActivity and AppendRuntimeLogElement compare
        /// against AICC_GET_PARAM, AICC_PUT_INTERACTIONS and AICC_PUT_OBJECTIVES.
        /// </summary>
        private static readonly string AICC_GET_PARAM = "GETPARAM"; // LMSGetLessonInfo
        private static readonly string AICC_PUT_PARAM = "PUTPARAM"; // LMSPutLessonInfo
        private static readonly string AICC_EXIT_AU = "EXITAU"; // LMSCommit, LMSFinish
        private static readonly string AICC_PUT_COMMENTS = "PUTCOMMENTS"; // LMSPutComments
        private static readonly string AICC_PUT_PATH = "PUTPATH"; // LMSPutPath
        private static readonly string AICC_PUT_INTERACTIONS = "PUTINTERACTIONS"; // LMSPutInteractions
        private static readonly string AICC_PUT_OBJECTIVES = "PUTOBJECTIVES"; // LMSPutObjectives
        private static readonly string AICC_PUT_PERFORMANCE = "PUTPERFORMANCE"; // LMSPutPerformance

        /// <summary>
        /// Builds one info line from whichever request parts are non-null, in a fixed order. Data
        /// and learner id go through LogRedactor.Redact first, and the whole build sits in a try so
        /// that a failure while formatting is logged as an error instead of stopping Process.
        /// </summary>
        private static void LogRequest(AiccRequest aiccRequest)
        {
            try
            {
                // The opening brace is written first and every part appends its own separator, so
                // the text reads like an object literal.
                var logMessage = new StringBuilder("Processing AICC Request: { ");

                // External configuration and registration id are rendered with their own ToString
                // output.
                if (aiccRequest.ExternalConfig != null)
                {
                    logMessage.AppendFormat("external_configuration_id: {0},",
                        aiccRequest.ExternalConfig.ToString());
                }

                if (aiccRequest.ExternalRegId != null)
                {
                    logMessage.AppendFormat("external_registration_id: {0}, ",
                        aiccRequest.ExternalRegId.ToString());
                }

                if (aiccRequest.Command != null)
                {
                    logMessage.AppendFormat("method: {0}, ", aiccRequest.Command);
                }

                if (aiccRequest.Version != null)
                {
                    logMessage.AppendFormat("version: {0}, ", aiccRequest.Version);
                }

                // The raw posted data can hold learner answers and suspend data, which is why it
                // is passed through the redactor rather than appended directly.
                if (aiccRequest.AiccData != null)
                {
                    logMessage.AppendFormat("data: {0}, ",
                        LogRedactor.Redact(aiccRequest.AiccData));
                }

                // LearnerInfo itself is dereferenced here; if it were null the resulting exception
                // would land in the catch below and only the error would be logged.
                if (aiccRequest.LearnerInfo.Id != null)
                {
                    logMessage.AppendFormat("learner_id: {0}, ",
                        LogRedactor.Redact(aiccRequest.LearnerInfo.Id));
                }

                // Parts keep their trailing separator, so a request with only a command and a
                // version logs as "Processing AICC Request: { method: GETPARAM, version: 2.2, }".
                logMessage.Append("}");
                Logger.Info(logMessage.ToString());
            }
            catch (Exception e)
            {
                // Logging problems are swallowed here so that request processing continues
                // regardless.
                Logger.Error("Exception while trying to log AICC Request", e);
            }
        }

        /// <summary>
        /// Entry point for every AICC request. It logs, sets the start time, and then branches on
        /// IsTracking: tracked sessions dispatch by command, while untracked sessions only answer
        /// GETPARAM and report success for everything else without saving anything.
        /// </summary>
        public static AiccResponse Process(AiccRequest req)
        {
            LogRequest(req);
            // Runs before dispatch, so even an untracked or invalid request sets the start time of
            // an activity that has none; the boolean result is not used here.
            InitActivityStartTime(req.Activity);

            if (req.AiccSession.IsTracking)
            {
                // The switch compares exact strings, so "getparam" in lower case falls to the
                // default branch; any case normalisation has to happen before Process.
                switch (req.Command)
                {
                    case "GETPARAM":
                        return ProcessGetParam(req);

                    case "PUTPARAM":
                        return ProcessPutParam(req);

                    case "EXITAU":
                        return ProcessExitAU(req);

                    case "PUTINTERACTIONS":
                        return ProcessPutInteractions(req);

                    case "PUTOBJECTIVES":
                        return ProcessPutObjectives(req);

                    case "PUTCOMMENTS":
                    case "PUTPATH":
                    case "PUTPERFORMANCE":
                        // These three commands are accepted and logged but their data is not
                        // stored anywhere.
                        Logger.InfoFormat("Unsupported AICC command - {0}", req.Command);
                        // Log this, but otherwise return success, not reporting our lack of support
                        return new AiccResponse(0, "Successful", req.Version, "");

                    default:
                        // Code 1 with the request's version echoed back and no data.
                        return new AiccResponse(1, "Invalid Command", req.Version, "");
                }
            }
            else
            {
                // Even when not tracking, we need to support GETPARAM so that we can pass back the
                // requested information.
                if (req.Command == AICC_GET_PARAM)
                {
                    // GETPARAM still builds the full data block when not tracking; ProcessGetParam
                    // itself skips persistence in that case.
                    return ProcessGetParam(req);
                }
                else
                {
                    // Unlike the tracked path, this success echoes an empty version.
                    return new AiccResponse(0, "Successful", "", "");
                }
            }
        }

        /// <summary>
        /// Builds the GETPARAM reply line by line, each line ending in CRLF, from the learner, the
        /// activity's RunTime and its ScormObject. When tracking, the reply text becomes the
        /// request's AiccData and the activity is persisted; because the command is GETPARAM,
        /// PersistUpdatedActivity sends no rolled-up activities. Any exception yields code 1 with
        /// the exception text as message.
        /// </summary>
        private static AiccResponse ProcessGetParam(AiccRequest aiccRequest)
        {
            var aiccData = new StringBuilder();

            try
            {
                var learner = aiccRequest.LearnerInfo;
                var activity = aiccRequest.Activity;

                // Section headers are written even when their bodies are empty, so the reply keeps
                // the same section layout every time.
                aiccData.Append("[core]\r\n");
                aiccData.Append("student_id=" + learner.Id + "\r\n");
                // Name is taken from LastFirst on the learner info.
                aiccData.Append("student_name=" + learner.LastFirst() + "\r\n");
                aiccData.Append("credit=" + activity.RunTime.Credit + "\r\n");
                // An absent location, or one whose InnerString is null, becomes an empty value;
                // otherwise the BinaryString is cast to string.
                aiccData.Append("lesson_location=" +
                                (activity.RunTime.Location == null
                                 || activity.RunTime.Location.InnerString == null
                                    ? string.Empty
                                    : (string) activity.RunTime.Location) + "\r\n");
                aiccData.Append("lesson_mode=" + activity.RunTime.Mode + "\r\n");

                // Collapses the two SCORM statuses into the one letter AICC expects.
                var lessonStatus =
                    TranslateDualStatusIntoAicc(activity.RunTime.SuccessStatus, activity.RunTime.CompletionStatus);

                // When Entry renders as an empty string only the status letter is sent; otherwise
                // the letter is followed by a comma and the entry text, so a status letter c with
                // entry text X gives "lesson_status=c,X".
                if (activity.RunTime.Entry.ToString() == "")
                {
                    aiccData.Append("lesson_status=" + lessonStatus + "\r\n");
                }
                else
                {
                    aiccData.Append("lesson_status=" + lessonStatus + "," +
                                    activity.RunTime.Entry + "\r\n");
                }

                // Double.MinValue marks "no score" and becomes an empty value; otherwise "g9"
                // keeps up to nine significant digits, so 85.5 is written as 85.5.
                aiccData.Append("score=" +
                                (activity.RunTime.ScoreRaw == Double.MinValue
                                    ? ""
                                    : activity.RunTime.ScoreRaw.ToString("g9")) + "\r\n");
                // Total time is formatted per requested version, which only changes the text for
                // version 2.2.
                aiccData.Append("time=" +
                                FormatAsAiccTime(activity.RunTime.TotalTime, aiccRequest.Version) + "\r\n");

                aiccData.Append("[core_lesson]\r\n");
                // Suspend data is written raw as the whole body of [core_lesson], and only when
                // its text is non-empty.
                if (activity.RunTime.SuspendData != null &&
                    activity.RunTime.SuspendData.ToString() != null &&
                    activity.RunTime.SuspendData.ToString().Length > 0)
                {
                    aiccData.Append(activity.RunTime.SuspendData + "\r\n");
                }

                aiccData.Append("[core_vendor]\r\n");
                // Launch data from the package is echoed raw as the [core_vendor] body when
                // present.
                if (activity.ScormObject.DataFromLms != null &&
                    activity.ScormObject.DataFromLms.Length > 0)
                {
                    aiccData.Append(activity.ScormObject.DataFromLms + "\r\n");
                }

                // Objectives are numbered from 1 in array order, so the second objective produces
                // j_id.2, j_score.2 and j_status.2.
                aiccData.Append("[objectives_status]\r\n");
                var i = 1;
                foreach (var objective in activity.RunTime.Objectives)
                {
                    aiccData.Append("j_id." + i + "=" + objective.Identifier + "\r\n");
                    // The score line is written only when the objective has a score; an unscored
                    // objective has just its id line and possibly a status line.
                    if (objective.ScoreRaw != Double.MinValue)
                    {
                        aiccData.Append("j_score." + i + "=" +
                                        (objective.ScoreRaw == Double.MinValue
                                            ? ""
                                            : objective.ScoreRaw.ToString("g9")) + "\r\n");
                    }

                    // The status line is left out only when both success and completion are
                    // unknown.
                    if (objective.SuccessStatus.Value != SuccessStatusValue.Unknown ||
                        objective.CompletionStatus.Value != CompletionStatusValue.Unknown)
                    {
                        aiccData.Append("j_status." + i + "=" +
                                        TranslateDualStatusIntoAicc(objective.SuccessStatus,
                                            objective.CompletionStatus) + "\r\n");
                    }

                    i += 1;
                }

                aiccData.Append("[student_data]\r\n");
                // Mastery score uses the same Double.MinValue marker as the raw score.
                aiccData.Append("mastery_score=" +
                                (activity.ScormObject.MasteryScore == Double.MinValue
                                    ? ""
                                    : activity.ScormObject.MasteryScore.ToString("g9")) + "\r\n");
                // Int64.MinValue marks an unset time limit, which becomes an empty value instead
                // of a formatted time.
                aiccData.Append("max_time_allowed=" +
                                (activity.ScormObject.MaxTimeAllowed.Value == Int64.MinValue
                                    ? ""
                                    : FormatAsAiccTime(activity.ScormObject.MaxTimeAllowed,
                                        aiccRequest.Version)) + "\r\n");
                aiccData.Append("time_limit_action=" + activity.ScormObject.TimeLimitAction + "\r\n");

                // Process also calls this method for untracked sessions, so saving is guarded here
                // rather than by the caller.
                if (aiccRequest.AiccSession.IsTracking)
                {
                    // The reply text replaces AiccData before persisting, so the detailed history
                    // logged by PersistUpdatedActivity reflects the values that were sent back.
                    aiccRequest.AiccData = aiccData.ToString();
                    PersistUpdatedActivity(aiccRequest, false);
                }
            }
            catch (Exception ex)
            {
                // The full exception text goes into the message while the shorter ex.Message is
                // returned as the response data.
                var error = Integration.Implementation.GetString(
                    "Error attempting to gather information for GetParam: {0}", ex.ToString());
                Logger.Error(error, ex);
                return new AiccResponse(1, error, aiccRequest.Version, ex.Message);
            }

            return new AiccResponse(0, "Successful", aiccRequest.Version, aiccData.ToString());
        }

        /// <summary>
        /// Returns the CMI string of the time span unchanged for every version other than "2.2".
        /// For 2.2 it drops the first two characters and cuts at the first decimal point, so
        /// PT1H25M17.22S becomes 1H25M17.22S and then 1H25M17; a value with no point keeps its full
        /// text after the prefix.
        /// </summary>
        private static string FormatAsAiccTime(ScormTimeSpan timeSpan, string version)
        {
            var time = timeSpan.ToCmiString();

            if (version == "2.2")
            {
                // Scorm times could be something like:  PT1H25M77.22S, but AICC times are hhhh:mm:ss so:
                // Convert it to something like:  PT1H25M77S
                time = time.Substring(2); // trim off leading "PT"

                // Trim off fractional seconds (AICC does not support them)
                var point = time.IndexOf(".");
                // IndexOf gives -1 when there is no fractional part, and the cut is skipped.
                if (point > 0)
                {
                    time = time.Substring(0, point);
                }
            }

            return time;
        }

        /// <summary>
        /// Picks a single status: a known success status wins, otherwise the completion status, and
        /// an unknown completion is reported as Not_Attempted. The result is only the first
        /// character of that status's text, lowercased, so a status whose text starts with P gives
        /// p.
        /// </summary>
        private static string TranslateDualStatusIntoAicc(SuccessStatus success, CompletionStatus completion)
        {
            // Aicc only supports one status field (except for interactions, which use
            // success/unknown status...  PASSED, FAILED or the 4 AICC completion values, as such the 2 SCORM
            // states will need to get munged into a single AICC value

            var lessonStatus = "";
            if (success.Value != SuccessStatusValue.Unknown)
            {
                lessonStatus = success.ToString();
            }
            else if (completion.Value == CompletionStatusValue.Unknown)
            {
                // A fresh Not_Attempted status supplies the text for the "nothing known" case
                // instead of the unknown value.
                lessonStatus = (new CompletionStatus(CompletionStatusValue.Not_Attempted)).ToString();
            }
            else
            {
                lessonStatus = completion.ToString();
            }

            return lessonStatus.Substring(0, 1).ToLowerInvariant();
        }

        /// <summary>
        /// Saves PUTPARAM data in two phases. First it reads the name/value pairs, retrying once
        /// after URL-decoding AiccData when none are found. Then it copies each known key into the
        /// activity's RunTime, collecting per-field parse failures while carrying on, normalises
        /// scores, transfers runtime data to the activity and persists. Data is saved even when
        /// some fields failed; those failures then turn the result into code 1.
        /// </summary>
        private static AiccResponse ProcessPutParam(AiccRequest aiccRequest)
        {
            SortedList namesAndValues = null;
            var failures = new ArrayList();
            var problems = "";

            try
            {
                namesAndValues = aiccRequest.AiccDataNameValuePairs;

                // An empty pair list is taken to mean the body arrived URL-encoded, so AiccData is
                // decoded in place and the pairs are read again.
                if (namesAndValues.Count == 0) // try to override in the case by URLDecoding it
                {
                    aiccRequest.AiccData = HttpUtility.UrlDecode(aiccRequest.AiccData);
                }

                // This second read happens whether or not decoding took place.
                namesAndValues = aiccRequest.AiccDataNameValuePairs;
            }
            catch (Exception ex)
            {
                var error = Integration.Implementation.GetString(
                    "Error attempting to save information collected in {0}: {1}.", "PutParam",
                    ex.ToString());
                Logger.Error(error, ex);
                return new AiccResponse(1, error, aiccRequest.Version, ex.Message);
            }

            // PutParams no matter what...
            try
            {
                Activity activity = aiccRequest.Activity;


                // Missing keys become empty strings, so an absent lesson_location, core_lesson or
                // language below clears the stored value rather than keeping it.
                String lesson_location = (namesAndValues.Contains("lesson_location"))
                    ? namesAndValues["lesson_location"].ToString()
                    : "";
                String lesson_status = (namesAndValues.Contains("lesson_status"))
                    ? namesAndValues["lesson_status"].ToString()
                    : "";
                String lesson_mode = (namesAndValues.Contains("lesson_mode")
                    ? namesAndValues["lesson_mode"].ToString()
                    : "");

                // The status may carry an exit value after a comma: "incomplete,suspend" gives
                // lesson_status "incomplete" and lesson_status2 "suspend". Splitting an empty
                // string yields one empty element, so index 0 is always present.
                var lessonStatuses = lesson_status.Split(',');
                lesson_status = lessonStatuses[0];
                var lesson_status2 = (lessonStatuses.Length > 1 ? lessonStatuses[1] : "");

                var score = (namesAndValues.Contains("score")
                    ? namesAndValues["score"].ToString()
                    : "");

                // There are 2 possible comma separated score breakouts we need to consider... 
                // 1.)  <score>99</score>
                // 2.)  <score>99, 0,100</score>

                var scoreBreakout = score.Split(',');
                // The first part is the raw score, the second the maximum and the third the
                // minimum, so "99,100,0" gives raw 99, max 100 and min 0.
                score = scoreBreakout[0];
                var maxScore = (scoreBreakout.Length > 1 ? scoreBreakout[1] : "");
                var minScore = (scoreBreakout.Length > 2 ? scoreBreakout[2] : "");

                // The core_lesson key carries the suspend data block.
                var suspendData = (namesAndValues.Contains("core_lesson")
                    ? namesAndValues["core_lesson"].ToString()
                    : "");
                var audio_level = (namesAndValues.Contains("audio")
                    ? namesAndValues["audio"].ToString()
                    : "");
                var lesson_language = (namesAndValues.Contains("language")
                    ? namesAndValues["language"].ToString()
                    : "");
                var aiccComments = (namesAndValues.Contains("comments")
                    ? namesAndValues["comments"].ToString()
                    : "");
                var totalTime = (namesAndValues.Contains("time")
                    ? namesAndValues["time"].ToString()
                    : "");

                // Final possible hack...  fix it if it's too many trailing milliseconds...
                if (totalTime.IndexOf(".") > -1)
                {
                    var trailing = totalTime.Substring(totalTime.IndexOf(".") + 1);
                    if (trailing.Length > 2)
                    {
                        totalTime = totalTime.Substring(0, totalTime.IndexOf(".") + 1) +
                                    trailing.Substring(0, 2);
                    }
                }

                // Tracked time is reset to zero first, so a missing or unparsable time leaves
                // zero. Each PUTPARAM therefore replaces this session's time rather than adding to
                // it; EXITAU later adds it into TotalTime.
                activity.RunTime.TotalTimeTracked = new ScormTimeSpan(0);
                if (totalTime.Length > 0)
                {
                    try
                    {
                        activity.RunTime.TotalTimeTracked = new ScormTimeSpan(totalTime);
                    }
                    catch (Exception ex)
                    {
                        failures.Add(
                            Integration.Implementation.GetString(
                                ImportHelper.GetError(ErrorCodes.InvalidValueError), "Time", ex.ToString()));
                    }
                }

                // Location is overwritten on every PUTPARAM, with an empty string when the key was
                // absent.
                activity.RunTime.Location = new BinaryString(lesson_location);

                try
                {
                    // If the constructor rejects the exit part, the previous Exit is kept and no
                    // failure is recorded.
                    activity.RunTime.Exit = new Exit(lesson_status2);
                }
                catch
                {
                }

                // An empty mode, or any mode text starting with s in any case, is stored as
                // Normal; other values must be accepted by the Mode constructor.
                if (lesson_mode.Length == 0 || lesson_mode.ToLowerInvariant().StartsWith("s"))
                {
                    activity.RunTime.Mode = new Mode(ModeValue.Normal);
                }
                else
                {
                    try
                    {
                        activity.RunTime.Mode = new Mode(lesson_mode);
                    }
                    catch (Exception ex)
                    {
                        failures.Add(
                            Integration.Implementation.GetString(
                                ImportHelper.GetError(ErrorCodes.InvalidValueError), "Lesson Mode",
                                ex.ToString()));
                    }
                }

                // Without a score key the previous raw score stays; a bad value is recorded and
                // also leaves the old score.
                if (score.Length > 0)
                {
                    try
                    {
                        activity.RunTime.ScoreRaw =
                            Double.Parse(score, NumberFormatInfo.InvariantInfo);
                    }
                    catch (Exception ex)
                    {
                        failures.Add(Integration.Implementation.GetString("Invalid {0}, error: {1}", "score",
                            ex.ToString()));
                    }
                }

                // Suspend data is replaced on every call, with an empty string when core_lesson is
                // absent.
                activity.RunTime.SuspendData = new BinaryString(suspendData);

                // Status text starting with p or f in any case is a success status. Passed always
                // pairs with Completed. Failed pairs with the package's
                // CompletionStatOfFailedSuccessStat when that is Completed or Incomplete, and with
                // Completed otherwise, so "failed" under an Incomplete setting stores Failed plus
                // Incomplete.
                if (lesson_status.ToLowerInvariant().StartsWith("p") ||
                    lesson_status.ToLowerInvariant().StartsWith("f"))
                {
                    try
                    {
                        activity.RunTime.SuccessStatus = new SuccessStatus(lesson_status);
                        if (activity.RunTime.SuccessStatus.Value == SuccessStatusValue.Failed &&
                            (aiccRequest.RegistrationInfo.Package.Properties.CompletionStatOfFailedSuccessStat
                                .Value ==
                             CompletionStatusValue.Completed ||
                             aiccRequest.RegistrationInfo.Package.Properties.CompletionStatOfFailedSuccessStat
                                 .Value ==
                             CompletionStatusValue.Incomplete))
                        {
                            activity.RunTime.CompletionStatus =
                                new CompletionStatus(
                                    aiccRequest.RegistrationInfo.Package.Properties
                                        .CompletionStatOfFailedSuccessStat.Value);
                        }
                        else
                        {
                            activity.RunTime.CompletionStatus =
                                new CompletionStatus(CompletionStatusValue.Completed);
                        }
                    }
                    catch (Exception ex)
                    {
                        // No worries here, just acknowledging
                        failures.Add(
                            Integration.Implementation.GetString(
                                ImportHelper.GetError(ErrorCodes.InvalidValueError), "Success Status",
                                ex.ToString()));
                    }
                }
                else
                {
                    // Any other text, including an empty one when lesson_status was missing, is
                    // read as a completion status, and success is reset to Unknown.
                    try
                    {
                        activity.RunTime.CompletionStatus = new CompletionStatus(lesson_status);
                        activity.RunTime.SuccessStatus = new SuccessStatus(SuccessStatusValue.Unknown);
                    }
                    catch (Exception ex)
                    {
                        // No worries here, just acknowledging
                        failures.Add(
                            Integration.Implementation.GetString(
                                ImportHelper.GetError(ErrorCodes.InvalidValueError), "Completion Status",
                                ex.ToString()));
                    }
                }

                // Language preference is overwritten even when the key was absent.
                activity.RunTime.LanguagePreference = lesson_language;

                // Min, max and audio level are only parsed when present; each uses the invariant
                // culture, so "85.5" is read with a point regardless of server locale.
                if (minScore.Length > 0)
                {
                    try
                    {
                        activity.RunTime.ScoreMin =
                            Double.Parse(minScore, NumberFormatInfo.InvariantInfo);
                    }
                    catch (Exception ex)
                    {
                        failures.Add(
                            Integration.Implementation.GetString(
                                ImportHelper.GetError(ErrorCodes.InvalidValueError), "Min Score", ex.ToString()));
                    }
                }

                if (maxScore.Length > 0)
                {
                    try
                    {
                        activity.RunTime.ScoreMax =
                            Double.Parse(maxScore, NumberFormatInfo.InvariantInfo);
                    }
                    catch (Exception ex)
                    {
                        failures.Add(
                            Integration.Implementation.GetString(
                                ImportHelper.GetError(ErrorCodes.InvalidValueError), "Max Score", ex.ToString()));
                    }
                }

                if (audio_level.Length > 0)
                {
                    try
                    {
                        activity.RunTime.AudioLevel =
                            Double.Parse(audio_level, NumberFormatInfo.InvariantInfo);
                    }
                    catch (Exception ex)
                    {
                        failures.Add(
                            Integration.Implementation.GetString(
                                ImportHelper.GetError(ErrorCodes.InvalidValueError), "Audio Level",
                                ex.ToString()));
                    }
                }

                // Parsed comments replace the whole Comments array in their parsed order; nothing
                // from earlier calls is kept.
                if (aiccComments.Length > 0)
                {
                    try
                    {
                        var comments = AiccComment.ParseAiccComments(aiccComments);
                        activity.RunTime.Comments = new ActivityRunTimeComment[comments.Count];
                        var i = 0;
                        foreach (AiccComment aiccComment in comments)
                        {
                            var comment = new ActivityRunTimeComment();
                            comment.Comment = new BinaryString(aiccComment.Comment);
                            comment.Location = new BinaryString(aiccComment.Location);
                            activity.RunTime.Comments[i] = comment;
                            i++;
                        }
                    }
                    catch (Exception ex)
                    {
                        failures.Add(
                            Integration.Implementation.GetString(
                                ImportHelper.GetError(ErrorCodes.InvalidValueError), "AICC Comment",
                                ex.ToString()));
                    }
                }

                // Objective fields are read from the same pairs. A Double.Parse failure on any
                // objective leaves the loop and adds one failure entry for the whole block.
                try
                {
                    var objectiveStats = AiccObjectiveStatus.ParseAiccObjectiveStatus(namesAndValues);

                    // When the data carries no objectives the existing Objectives array is left as
                    // it is.
                    if (objectiveStats.Count > 0)
                    {
                        activity.RunTime.Objectives =
                            new ActivityRunTimeObjective[objectiveStats.Count];
                        var i = 0;
                        foreach (AiccObjectiveStatus status in objectiveStats)
                        {
                            var objective = new ActivityRunTimeObjective();

                            objective.Identifier = status.Id;

                            if (status.Score != null && status.Score.Length > 0)
                            {
                                objective.ScoreRaw =
                                    Double.Parse(status.Score, NumberFormatInfo.InvariantInfo);
                            }

                            if (status.ScoreMax != null && status.ScoreMax.Length > 0)
                            {
                                objective.ScoreMax =
                                    Double.Parse(status.ScoreMax, NumberFormatInfo.InvariantInfo);
                            }

                            if (status.ScoreMin != null && status.ScoreMin.Length > 0)
                            {
                                objective.ScoreMin =
                                    Double.Parse(status.ScoreMin, NumberFormatInfo.InvariantInfo);
                            }

                            var stat = status.Status;
                            if (stat != null && stat.Length > 0)
                            {
                                // Same letter rule as lesson_status, except that a failed
                                // objective is always marked Completed; the package setting is not
                                // consulted here.
                                if (stat.ToLowerInvariant().StartsWith("p") ||
                                    stat.ToLowerInvariant().StartsWith("f"))
                                {
                                    objective.SuccessStatus = new SuccessStatus(stat);
                                    objective.CompletionStatus =
                                        new CompletionStatus(CompletionStatusValue.Completed);
                                }
                                else
                                {
                                    objective.CompletionStatus = new CompletionStatus(stat);
                                    objective.SuccessStatus =
                                        new SuccessStatus(SuccessStatusValue.Unknown);
                                }
                            }

                            activity.RunTime.Objectives[i] = objective;
                            i++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    failures.Add(
                        Integration.Implementation.GetString(
                            ImportHelper.GetError(ErrorCodes.InvalidValueError), "AICC Objective",
                            ex.ToString()));
                }

                // Runs after raw, min and max scores have all been assigned, so it works on this
                // request's values.
                try
                {
                    activity.RunTime.NormalizeScaledScore();
                }
                catch (Exception ex)
                {
                    failures.Add(
                        Integration.Implementation.GetString(
                            "Unable to normalize the score values to a double between 0-1, error: {0}",
                            ex.ToString()));
                }

                // Transfers runtime data to the activity only after every RunTime field above has
                // been set, and before persisting.
                activity.TransferRteDataToActivity(aiccRequest.RegistrationInfo.Package.Properties);
                PersistUpdatedActivity(aiccRequest, false);
            }
            catch (Exception ex)
            {
                // The outer catch still reports any failures collected before the exception,
                // appended to the message.
                if (failures.Count > 0)
                {
                    foreach (String fail in failures)
                    {
                        problems += fail + ".\r\n  ";
                    }
                }

                var error =
                    Integration.Implementation.GetString(
                        "Error attempting to save information collected in PutParam: {0}.", ex.Message) + ": " +
                    ex.ToString() + ": " + problems;
                Logger.Error(error, ex);
                return new AiccResponse(1, error, aiccRequest.Version, ex.Message);
            }

            // Failures reach the caller only after the data was persisted; this response carries
            // an empty version.
            if (failures.Count > 0)
            {
                foreach (String fail in failures)
                {
                    problems += fail + ".\r\n  ";
                }

                return new AiccResponse(1,
                    Integration.Implementation.GetString(
                        "Encountered problems saving PutParam data: {0}.", problems), "", "");
            }
            else
            {
                return new AiccResponse(0, "Successful", "", "");
            }
        }

        /// <summary>
        /// Parses AiccData as comma-delimited rows and turns each row into a new interaction
        /// appended to those already stored. A field that fails to parse is recorded and the row is
        /// still added. After persisting, any recorded failure turns the response into code 1.
        /// </summary>
        private static AiccResponse ProcessPutInteractions(AiccRequest aiccRequest)
        {
            AiccCommaDelimitedDataRow[] rows = null;
            var failures = new ArrayList();
            try
            {
                rows = AiccCommaDelimitedDataRow.ParseAllDataRows(aiccRequest.AiccData);
            }
            catch (Exception ex)
            {
                // A parse failure on the rows returns at once, before the activity is touched.
                return new AiccResponse(1,
                    Integration.Implementation.GetString(
                        "Error aggregating interaction data from PutInteractions: {0}.", ex.ToString()),
                    aiccRequest.Version, ex.Message);
            }

            try
            {
                var activity = aiccRequest.Activity;
                // The existing interactions are copied so the new ones are added after them: 3
                // stored plus 2 rows gives 5.
                var interactions = new ArrayList(activity.RunTime.Interactions);

                foreach (AiccCommaDelimitedDataRow row in rows)
                {
                    var interaction = new ActivityRunTimeInteraction();
                    interaction.Id = row.GetValue("interaction_id");

                    if (row.GetValue("latency") != null && row.GetValue("latency").Length > 0)
                    {
                        try
                        {
                            interaction.Latency = new ScormTimeSpan(row.GetValue("latency"));
                        }
                        catch (Exception ex)
                        {
                            failures.Add(
                                Integration.Implementation.GetString(
                                    ImportHelper.GetError(ErrorCodes.InvalidValueError), "Parsing Latency",
                                    ex.ToString()));
                        }
                    }

                    // The single correct_response column becomes a one-element array, or an empty
                    // array when blank.
                    var correctResponses = new ArrayList();
                    var correctResponse = row.GetValue("correct_response");
                    if (correctResponse != null && correctResponse.Length > 0)
                    {
                        correctResponses.Add(correctResponse);
                    }

                    interaction.CorrectResponses = (string[]) correctResponses.ToArray(typeof(string));

                    // each interaction type stores learner response differently - what happens here is that we
                    // store it what AICC called "raw" to begin with according to the interaction type
                    interaction.LearnerResponse =
                        new BinaryString(row.GetValue("student_response"));

                    var objectives = new ArrayList();
                    var objective = row.GetValue("objective_id");
                    if (objective != null && objective.Length > 0)
                    {
                        objectives.Add(objective);
                    }

                    // The optional objective_id becomes a zero- or one-element array, the same way
                    // as the correct response.
                    interaction.Objectives = (string[]) objectives.ToArray(typeof(string));

                    if (row.GetValue("result") != null && row.GetValue("result").Length > 0)
                    {
                        try
                        {
                            interaction.Result = new InteractionResult(row.GetValue("result"));
                        }
                        catch (Exception ex)
                        {
                            failures.Add(
                                Integration.Implementation.GetString(
                                    ImportHelper.GetError(ErrorCodes.InvalidValueError), "Interaction",
                                    ex.ToString()));
                        }
                    }

                    // Date and time are joined with T; AppendRuntimeLogElement later uses only the
                    // part after the first T as the event timestamp.
                    interaction.Timestamp = row.GetValue("date") + "T" + row.GetValue("time");

                    try
                    {
                        // The type column is parsed without a presence check, so a blank value can
                        // add a failure entry while the interaction is still kept.
                        interaction.Type = new InteractionType(row.GetValue("type_interaction"));
                    }
                    catch (Exception ex)
                    {
                        failures.Add(
                            Integration.Implementation.GetString("Error parsing {0}: {1}", "Interaction Type",
                                ex.ToString()));
                    }

                    if (row.GetValue("weighting") != null && row.GetValue("weighting").Length > 0)
                    {
                        try
                        {
                            interaction.Weighting =
                                Double.Parse(row.GetValue("weighting"), NumberFormatInfo.InvariantInfo);
                        }
                        catch (Exception ex)
                        {
                            failures.Add(
                                Integration.Implementation.GetString("Error parsing {0}: {1}",
                                    "Interaction Weighting", ex.ToString()));
                        }
                    }

                    // Each row adds a new interaction with no check against earlier ids, so
                    // re-sent interactions are stored again.
                    interactions.Add(interaction);
                }

                // The combined list replaces the array, preserving stored-then-new order.
                activity.RunTime.Interactions =
                    (ActivityRunTimeInteraction[]) interactions.ToArray(typeof(ActivityRunTimeInteraction));

                PersistUpdatedActivity(aiccRequest, false);
            }
            catch (Exception ex)
            {
                string error =
                    Integration.Implementation.GetString(
                        "Error attempting to save information collected in {0}: {1}.", "PutInteractions",
                        ex.ToString());
                Logger.Error(error, ex);
                return new AiccResponse(1, error, aiccRequest.Version, ex.Message);
            }

            if (failures.Count > 0)
            {
                string problems = "";
                foreach (String fail in failures)
                {
                    problems += fail + ".\r\n  ";
                }

                return new AiccResponse(1,
                    Integration.Implementation.GetString(
                        "Encountered problems saving PutInteractions data: {0}.", problems), "", "");
            }
            else
            {
                return new AiccResponse(0, "Successful", "", "");
            }
        }

        /// <summary>
        /// Parses comma-delimited rows into new objectives appended after the stored ones, then
        /// persists. Per-field parse errors are caught so the rest of the row is kept; a row parse
        /// failure or an exception outside those guards returns code 1.
        /// </summary>
        private static AiccResponse ProcessPutObjectives(AiccRequest aiccRequest)
        {
            AiccCommaDelimitedDataRow[] rows = null;
            var failures = new ArrayList();
            try
            {
                rows = AiccCommaDelimitedDataRow.ParseAllDataRows(aiccRequest.AiccData);
            }
            catch (Exception ex)
            {
                var error =
                    Integration.Implementation.GetString(
                        "Error attempting to save information collected in {0}: {1}.", "PutObjectives",
                        ex.ToString());
                Logger.Error(error, ex);
                return new AiccResponse(1, error, aiccRequest.Version, ex.Message);
            }

            try
            {
                var activity = aiccRequest.Activity;
                var objectives = new ArrayList(activity.RunTime.Objectives);

                foreach (AiccCommaDelimitedDataRow row in rows)
                {
                    var objective = new ActivityRunTimeObjective();

                    // Same letter rule as in PUTPARAM objectives: p or f sets success with
                    // Completed, anything else sets completion with success Unknown; a blank
                    // status leaves both at their defaults.
                    var status = row.GetValue("status");
                    if (status != null && status.Length > 0)
                    {
                        if (status.ToLowerInvariant().StartsWith("p") || status.ToLowerInvariant().StartsWith("f"))
                        {
                            try
                            {
                                objective.SuccessStatus = new SuccessStatus(status);
                                objective.CompletionStatus =
                                    new CompletionStatus(CompletionStatusValue.Completed);
                            }
                            catch (Exception ex)
                            {
                                failures.Add(
                                    Integration.Implementation.GetString("Error parsing {0}: {1}",
                                        "Success Status", ex.ToString()));
                            }
                        }
                        else
                        {
                            try
                            {
                                objective.CompletionStatus = new CompletionStatus(status);
                                objective.SuccessStatus = new SuccessStatus(SuccessStatusValue.Unknown);
                            }
                            catch (Exception ex)
                            {
                                failures.Add(
                                    Integration.Implementation.GetString("Error parsing {0}: {1}",
                                        "Completion Status", ex.ToString()));
                            }
                        }
                    }

                    // No lookup by identifier is made, so an id already in the array is added
                    // again as a separate objective.
                    objective.Identifier = row.GetValue("objective_id");

                    var score = row.GetValue("score");
                    if (score != null && score.Length > 0)
                    {
                        // There are 2 possible comma separated score breakouts we need to consider... 
                        // 1.)  <score>99</score>
                        // 2.)  <score>99, 0,100</score>
                        var scores = score.Split(',');

                        try
                        {
                            objective.ScoreRaw = Double.Parse(scores[0], NumberFormatInfo.InvariantInfo);
                        }
                        catch (Exception ex)
                        {
                            failures.Add(
                                Integration.Implementation.GetString("Error parsing {0}: {1}", "Raw Score",
                                    ex.ToString()));
                        }

                        if (scores.Length > 1 && scores[1].Length > 0)
                        {
                            try
                            {
                                objective.ScoreMax = Double.Parse(scores[1], NumberFormatInfo.InvariantInfo);
                            }
                            catch (Exception ex)
                            {
                                failures.Add(
                                    Integration.Implementation.GetString("Error parsing {0}: {1}", "Max Score",
                                        ex.ToString()));
                            }
                        }

                        if (scores.Length > 2 && scores[2].Length > 0)
                        {
                            try
                            {
                                objective.ScoreMin = Double.Parse(scores[2], NumberFormatInfo.InvariantInfo);
                            }
                            catch (Exception ex)
                            {
                                failures.Add(
                                    Integration.Implementation.GetString("Error parsing {0}: {1}", "Min Score",
                                        ex.ToString()));
                            }
                        }
                    }

                    objectives.Add(objective);
                }

                activity.RunTime.Objectives =
                    (ActivityRunTimeObjective[]) objectives.ToArray(typeof(ActivityRunTimeObjective));

                PersistUpdatedActivity(aiccRequest, false);
            }
            catch (Exception ex)
            {
                string error =
                    Integration.Implementation.GetString(
                        "Error attempting to save information collected in PutObjectives: {0}.", ex.ToString());
                Logger.Error(error, ex);
                return new AiccResponse(1, error, aiccRequest.Version, ex.Message);
            }

            return new AiccResponse(0, "Successful", "", "");
        }

        /// <summary>
        /// Finalises the attempt when the content exits. It settles completion and success from
        /// mode, credit, score and package settings, switches completed activities to Review, sets
        /// Entry for the next launch, folds tracked time into TotalTime and persists with isExit
        /// true. Afterwards it may remove the session row.
        /// </summary>
        private static AiccResponse ProcessExitAU(AiccRequest aiccRequest)
        {
            try
            {
                Activity activity = aiccRequest.Activity;
                var changedCompletionStatus = false;

                // Browse mode without credit is marked Browsed and takes no part in the score
                // logic below.
                if (activity.RunTime.Mode.Value == ModeValue.Browse &&
                    activity.RunTime.Credit.Value == CreditTypeValue.NoCredit)
                {
                    activity.RunTime.CompletionStatus = new CompletionStatus(CompletionStatusValue.Browsed);
                    changedCompletionStatus = true;
                }
                else
                {
                    // An attempt still Not_Attempted at exit with no raw score, or no mastery
                    // score to compare against, is treated as completed.
                    if ((activity.RunTime.CompletionStatus.Value == CompletionStatusValue.Not_Attempted) &&
                        (activity.RunTime.ScoreRaw == Double.MinValue ||
                         activity.ScormObject.MasteryScore == Double.MinValue))
                    {
                        activity.RunTime.CompletionStatus = new CompletionStatus(CompletionStatusValue.Completed);
                        changedCompletionStatus = true;
                    }
                    else if (
                        aiccRequest.RegistrationInfo.Package.Properties.ScoreOverridesStatus.ToBoolean() &&
                        activity.RunTime.ScoreRaw != Double.MinValue &&
                        activity.ScormObject.MasteryScore != Double.MinValue)
                    {
                        if (activity.RunTime.ScoreRaw >= activity.ScormObject.MasteryScore)
                        {
                            activity.RunTime.CompletionStatus = new CompletionStatus(CompletionStatusValue.Completed);
                            activity.RunTime.SuccessStatus = new SuccessStatus(SuccessStatusValue.Passed);
                        }
                        else
                        {
                            // A failed score takes the package's completion setting when that is
                            // Completed or Incomplete, and Completed otherwise, matching the
                            // PUTPARAM rule.
                            if (aiccRequest.RegistrationInfo.Package.Properties.CompletionStatOfFailedSuccessStat
                                .Value ==
                                CompletionStatusValue.Completed ||
                                aiccRequest.RegistrationInfo.Package.Properties.CompletionStatOfFailedSuccessStat
                                    .Value ==
                                CompletionStatusValue.Incomplete)
                            {
                                activity.RunTime.CompletionStatus =
                                    new CompletionStatus(
                                        aiccRequest.RegistrationInfo.Package.Properties
                                            .CompletionStatOfFailedSuccessStat.Value);
                            }
                            else
                            {
                                activity.RunTime.CompletionStatus =
                                    new CompletionStatus(CompletionStatusValue.Completed);
                            }

                            activity.RunTime.SuccessStatus = new SuccessStatus(SuccessStatusValue.Failed);
                        }

                        changedCompletionStatus = true;
                    }
                }


                // Completion at exit, whether reported earlier or set above, moves the activity to
                // Review mode for later launches.
                if (activity.RunTime.CompletionStatus.Value == CompletionStatusValue.Completed)
                {
                    activity.RunTime.Mode = new Mode(ModeValue.Review);
                    // Secret knob to allow people to disable resumption after completion
                    if (aiccRequest.RegistrationInfo.Package.Properties.LaunchCompletedRegsAsNoCredit.ToBoolean())
                    {
                        activity.RunTime.Credit = new Credit(CreditTypeValue.NoCredit);
                    }
                }

                // Entry tells the next GETPARAM whether this is a resumption: completed attempts
                // get Other, all others Resume.
                if (activity.RunTime.CompletionStatus.Value == CompletionStatusValue.Completed)
                {
                    activity.RunTime.Entry = new Entry(EntryTypeValue.Other);
                }
                else
                {
                    activity.RunTime.Entry = new Entry(EntryTypeValue.Resume);
                }

                // Session time is added to the total: values 600 and 120 give 720 in the units of
                // ScormTimeSpan.Value.
                activity.RunTime.TotalTime =
                    new ScormTimeSpan(activity.RunTime.TotalTime.Value + activity.RunTime.TotalTimeTracked.Value);
                // Resetting tracked time keeps a second EXITAU without a new PUTPARAM from adding
                // the same time twice.
                activity.RunTime.TotalTimeTracked = new ScormTimeSpan(0);
                // Runtime data is transferred to the activity here only when this method changed a
                // status itself.
                if (changedCompletionStatus)
                {
                    activity.TransferRteDataToActivity(aiccRequest.RegistrationInfo.Package.Properties);
                }

                // isExit true makes the detailed history add unload and rollup events.
                PersistUpdatedActivity(aiccRequest, true);
            }
            catch (Exception ex)
            {
                string error =
                    Integration.Implementation.GetString(
                        "Error attempting to process status and mode aggregations: {0}. ", ex.ToString());
                Logger.Error(error, ex);
                return new AiccResponse(1, error, aiccRequest.Version, ex.Message);
            }

            // Runs after a successful persist. With one session per launch, the session row for
            // this tenant and registration is deleted using parameters, while the table name is
            // built from the configured schema prefix.
            var systemSettings = ConfigurationManager.GetSystemSettings();

            if (systemSettings.AiccSessionPerLaunch)
            {
                var parameters = new ArrayList();

                var externalConfig = aiccRequest.ExternalConfig;
                parameters.Add(new EngineSPParam("engine_tenant_id", externalConfig.EngineTenant.Id));
                parameters.Add(new EngineSPParam("scorm_registration_id", aiccRequest.RegistrationInfo.Id));

                var conn = externalConfig.DataHelperFactory.CreateDataHelper();
                conn.ExecuteSQLNonQuery(
                    "DELETE FROM " + systemSettings.SchemaPrefix +
                    "ScormAiccSession WHERE engine_tenant_id = @engine_tenant_id AND scorm_registration_id = @scorm_registration_id",
                    parameters);
            }

            return new AiccResponse(0, "Successful", "", "");
        }

        /// <summary>
        /// Builds the XML sent to the delivery layer. GETPARAM sends no activities, while other
        /// commands send whatever RollupActivityState returns for the request's activity. When
        /// history capture is on, the launch id and registration status are added, and detailed
        /// capture adds a RuntimeLog. The learning standard is set last and isExit is passed
        /// through to PersistRuntimeData.
        /// </summary>
        private static void PersistUpdatedActivity(AiccRequest req, bool isExit)
        {
            XmlDocument activityData;
            if (req.Command == AICC_GET_PARAM)
            {
                // No rollup runs for GETPARAM, so only the root element with the registration id
                // is sent.
                activityData = GetXmlForUpdatedActivities(req.RegistrationInfo.Id, new ArrayList());
            }
            else
            {
                ArrayList updatedActivities = req.RegistrationInfo.RollupActivityState(req.Activity, false);
                activityData = GetXmlForUpdatedActivities(req.RegistrationInfo.Id, updatedActivities);
            }

            if (req.RegistrationInfo.Package.Properties.CaptureHistory.ToBoolean() ||
                req.RegistrationInfo.Package.Properties.CaptureHistoryDetailed.ToBoolean())
            {
                // Links the saved data to this launch's history record.
                activityData.DocumentElement.SetAttribute("LaunchHistoryId", req.AiccSession.LaunchHistoryId);

                // The status element is built from a new RegistrationInfo created from the
                // request's one.
                var info = new RegistrationInfo(req.RegistrationInfo);
                activityData.DocumentElement.AppendChild(
                    info.ToRegistrationStatusXmlElement(activityData));

                if (req.RegistrationInfo.Package.Properties.CaptureHistoryDetailed.ToBoolean())
                {
                    // The event timestamp is local time of day only, HH:mm:ss in invariant
                    // culture, and is shared by every event written for this request. Errors while
                    // building the log are logged and persistence continues without it.
                    try
                    {
                        var timestamp = DateTime.Now.ToString("HH:mm:ss",
                            CultureInfo.InvariantCulture);
                        AppendRuntimeLogElement(activityData, req, isExit, timestamp);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Error while writing AICC launch history.", ex);
                    }
                }
            }

            activityData.DocumentElement.SetAttribute("LearningStandard",
                req.RegistrationInfo.Package.LearningStandard.ToString());

            Delivery.Implementation.PersistRuntimeData(activityData, isExit, req.ExternalRegId,
                req.ExternalConfig, "AICC Request Processor");

            return;
        }

        /// <summary>
        /// Builds the RuntimeLog element for detailed history. It starts from the log already
        /// stored for this launch, or from a LoadSco event when none exists, appends events for the
        /// current command, then numbers all children with ids from 0 so old and new events share
        /// one sequence. The finished element is appended under the document root.
        /// </summary>
        private static void AppendRuntimeLogElement(XmlDocument data, AiccRequest req, bool isExit, string timestamp)
        {
            var launchHistoryRepo = new LaunchHistoryRepository(req.ExternalConfig);
            var launchInfo = launchHistoryRepo.Get(req.AiccSession.LaunchHistoryId);
            XmlElement runtimeLog = data.CreateElement("RuntimeLog");
            // An empty or missing stored log means this is the first logged request of the launch.
            if (launchInfo == null || launchInfo.Log == null || launchInfo.Log.Length == 0)
            {
                // Sort of the initialisation event.  If not AICC we can do this at initialisation, not later.
                XmlElement runtimeEvent = data.CreateElement("RuntimeEvent");
                runtimeEvent.SetAttribute("event", "LoadSco");
                runtimeEvent.SetAttribute("itemIdentifier", req.Activity.ScormObject.ItemIdentifier);
                runtimeEvent.SetAttribute("title", req.Activity.ScormObject.Title);
                runtimeEvent.SetAttribute("timestamp", timestamp);
                runtimeLog.AppendChild(runtimeEvent);
            }
            else
            {
                // The stored log is parsed through the untrusted-XML loader and only its root's
                // children are copied across.
                XmlDocument runtimeLogDoc =
                    XmlSafety.LoadUntrustedXmlFromString(launchInfo.Log);
                runtimeLog.InnerXml = runtimeLogDoc.DocumentElement.InnerXml;
            }

            // Version and tracking flag are set again on every call, so they reflect the current
            // request.
            runtimeLog.SetAttribute("version", VersionHelper.GetScormContentPlayerVersion());
            runtimeLog.SetAttribute("trackingEnabled",
                req.AiccSession.IsTracking.ToString().ToLowerInvariant());

            if (isExit)
            {
                // Rollup values are read from a new RegistrationInfo created from the request's
                // one.
                var newInfo = new RegistrationInfo(req.RegistrationInfo);
                // Append unload event
                var unloadEvent = data.CreateElement("RuntimeEvent");
                unloadEvent.SetAttribute("event", "UnloadSco");
                unloadEvent.SetAttribute("itemIdentifier", req.Activity.ScormObject.ItemIdentifier);
                unloadEvent.SetAttribute("title", req.Activity.ScormObject.Title);
                unloadEvent.SetAttribute("timestamp", timestamp);
                runtimeLog.AppendChild(unloadEvent);

                // Append rollup info
                var rollupCompletion = data.CreateElement("RuntimeEvent");
                rollupCompletion.SetAttribute("event", "Rollup Completion");
                rollupCompletion.SetAttribute("itemIdentifier", req.Activity.ScormObject.ItemIdentifier);
                // IsComplete maps to completed or incomplete; satisfaction below is unknown unless
                // IsSuccessKnown.
                rollupCompletion.SetAttribute("value", newInfo.IsComplete ? "completed" : "incomplete");
                rollupCompletion.SetAttribute("timestamp", timestamp);
                runtimeLog.AppendChild(rollupCompletion);
                var rollupSatisfaction = data.CreateElement("RuntimeEvent");
                rollupSatisfaction.SetAttribute("event", "Rollup Satisfaction");
                rollupSatisfaction.SetAttribute("itemIdentifier", req.Activity.ScormObject.ItemIdentifier);
                if (newInfo.IsSuccessKnown)
                {
                    rollupSatisfaction.SetAttribute("value", newInfo.IsPassed ? "passed" : "failed");
                }
                else
                {
                    rollupSatisfaction.SetAttribute("value", "unknown");
                }

                rollupSatisfaction.SetAttribute("timestamp", timestamp);
                runtimeLog.AppendChild(rollupSatisfaction);
            }
            else if (req.Command == AICC_PUT_INTERACTIONS)
            {
                // Interactions are sent "in-round" as a set, we need to emulate a SCORM interaction data model
                // just before being sent to the delivery layer.  This is specially complicated because AICC can 
                // report on an array of interactions (that we already know) and we still need to build the correct
                // _n arrangement of the data.

                var index = 0;
                // Runs over every interaction in RunTime, including those stored by earlier
                // requests, because PUTINTERACTIONS appends to the array. index counts from 0
                // across that whole array.
                foreach (ActivityRunTimeInteraction interaction in req.Activity.RunTime.Interactions)
                {
                    // The event time is the text after the first T; IndexOf returns -1 when there
                    // is none, so the whole timestamp is used.
                    var interactionTimestamp = interaction.Timestamp.Substring(
                        interaction.Timestamp.IndexOf('T') + 1);

                    var idEvent = data.CreateElement("RuntimeEvent");
                    idEvent.SetAttribute("event", "Set");
                    idEvent.SetAttribute("itemIdentifier", req.Activity.ScormObject.ItemIdentifier);
                    idEvent.SetAttribute("key", "interactions id");
                    idEvent.SetAttribute("value", interaction.Id.ToString());
                    idEvent.SetAttribute("index", index.ToString());
                    idEvent.SetAttribute("timestamp", interactionTimestamp);
                    runtimeLog.AppendChild(idEvent);

                    var typeEvent = data.CreateElement("RuntimeEvent");
                    typeEvent.SetAttribute("event", "Set");
                    typeEvent.SetAttribute("itemIdentifier", req.Activity.ScormObject.ItemIdentifier);
                    typeEvent.SetAttribute("key", "interactions type");
                    typeEvent.SetAttribute("value", interaction.Type.ToString());
                    typeEvent.SetAttribute("identifier", interaction.Id.ToString());
                    typeEvent.SetAttribute("timestamp", interactionTimestamp);
                    runtimeLog.AppendChild(typeEvent);

                    var learnerResponseEvent = data.CreateElement("RuntimeEvent");
                    learnerResponseEvent.SetAttribute("event", "Set");
                    learnerResponseEvent.SetAttribute("itemIdentifier", req.Activity.ScormObject.ItemIdentifier);
                    learnerResponseEvent.SetAttribute("key", "interactions learner_response");
                    learnerResponseEvent.SetAttribute("value", interaction.LearnerResponse.InnerString.ToString());
                    learnerResponseEvent.SetAttribute("index", index.ToString());
                    learnerResponseEvent.SetAttribute("identifier", interaction.Id.ToString());
                    learnerResponseEvent.SetAttribute("timestamp", interactionTimestamp);
                    runtimeLog.AppendChild(learnerResponseEvent);

                    // Correct responses are numbered from 0 again for each interaction.
                    var secondaryIndex = 0;

                    foreach (var correctResponse in interaction.CorrectResponses)
                    {
                        var correctResponsesEvent = data.CreateElement("RuntimeEvent");
                        correctResponsesEvent.SetAttribute("event", "Set");
                        correctResponsesEvent.SetAttribute("itemIdentifier",
                            req.Activity.ScormObject.ItemIdentifier);
                        correctResponsesEvent.SetAttribute("key", "interactions correct_responses pattern");
                        correctResponsesEvent.SetAttribute("value", correctResponse);
                        correctResponsesEvent.SetAttribute("identifier", interaction.Id.ToString());
                        correctResponsesEvent.SetAttribute("secondaryIndex", secondaryIndex.ToString());
                        correctResponsesEvent.SetAttribute("timestamp", interactionTimestamp);
                        runtimeLog.AppendChild(correctResponsesEvent);
                        secondaryIndex += 1;
                    }

                    var resultEvent = data.CreateElement("RuntimeEvent");
                    resultEvent.SetAttribute("event", "Set");
                    resultEvent.SetAttribute("itemIdentifier", req.Activity.ScormObject.ItemIdentifier);
                    resultEvent.SetAttribute("key", "interactions result");
                    resultEvent.SetAttribute("value", interaction.Result.Value.ToString());
                    resultEvent.SetAttribute("index", index.ToString());
                    resultEvent.SetAttribute("identifier", interaction.Id.ToString());
                    resultEvent.SetAttribute("timestamp", interactionTimestamp);
                    runtimeLog.AppendChild(resultEvent);

                    index += 1;
                }
            }
            else if (req.Command == AICC_PUT_OBJECTIVES)
            {
                // Objective events are numbered from 1 and use the request's own timestamp, not a
                // per-objective one.
                var index = 1;

                foreach (ActivityRunTimeObjective objective in req.Activity.RunTime.Objectives)
                {
                    var objectiveCompletionEvent = data.CreateElement("RuntimeEvent");
                    objectiveCompletionEvent.SetAttribute("event", "Set");
                    objectiveCompletionEvent.SetAttribute("itemIdentifier",
                        req.Activity.ScormObject.ItemIdentifier);
                    objectiveCompletionEvent.SetAttribute("key", "objectives completion");
                    objectiveCompletionEvent.SetAttribute("value", objective.SuccessStatus.ToString());
                    objectiveCompletionEvent.SetAttribute("index", index.ToString());
                    objectiveCompletionEvent.SetAttribute("identifier", objective.Identifier.ToString());
                    objectiveCompletionEvent.SetAttribute("timestamp", timestamp);
                    runtimeLog.AppendChild(objectiveCompletionEvent);

                    index += 1;
                }
            }
            else
            {
                // Every other command logs its pairs: Get for GETPARAM, Set otherwise. SortedList
                // yields keys in sorted order and pairs whose trimmed value is empty are skipped.
                var method = req.Command == AICC_GET_PARAM ? "Get" : "Set";
                var dataPairs = req.AiccDataNameValuePairs;
                foreach (string key in dataPairs.Keys)
                {
                    var value = dataPairs[key].ToString().Trim();
                    if (value.Length > 0)
                    {
                        var dataEvent = data.CreateElement("RuntimeEvent");
                        dataEvent.SetAttribute("event", method);
                        dataEvent.SetAttribute("itemIdentifier", req.Activity.ScormObject.ItemIdentifier);
                        dataEvent.SetAttribute("key", key);
                        dataEvent.SetAttribute("value", value);
                        dataEvent.SetAttribute("timestamp", timestamp);
                        runtimeLog.AppendChild(dataEvent);
                    }
                }
            }

            // Add ids to all events, This makes things easier for the JS when updating items
            var i = 0;
            // Ids are assigned after all events are in place, so renumbering covers copied and new
            // events alike.
            foreach (XmlElement node in runtimeLog.ChildNodes)
            {
                node.SetAttribute("id", i++.ToString());
            }

            data.DocumentElement.AppendChild(runtimeLog);
        }

        /// <summary>
        /// Stamps the current UTC time only when the start time is still UNDEFINED, so later
        /// requests keep the first value; returns whether it was set.
        /// </summary>
        private static bool InitActivityStartTime(Activity activity)
        {
            if (activity.ActivityStartTimestampUtc.Value == ScormTime.UNDEFINED)
            {
                activity.ActivityStartTimestampUtc = new ScormTime(DateUtil.GetUtcDateNow());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a document whose RunTimeData root carries the registration id and one child per
        /// activity in list order; an empty list yields just the root.
        /// </summary>
        private static XmlDocument GetXmlForUpdatedActivities(string registrationId,
            ArrayList updatedActivities)
        {
            XmlDocument data = XmlSafety.CreateXmlDocumentForWriting();
            XmlElement runtimeDataElement = data.CreateElement("RunTimeData");
            runtimeDataElement.SetAttribute("RegistrationId", registrationId.ToString());
            data.AppendChild(runtimeDataElement);

            foreach (Activity activity in updatedActivities)
            {
                runtimeDataElement.AppendChild(activity.ToXmlElement(data));
            }

            return data;
        }
    }
}
