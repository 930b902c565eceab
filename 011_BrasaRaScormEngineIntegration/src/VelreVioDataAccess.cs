using System;
using System.Data;
using System.Data.SqlClient;
using Profiscience.DataAccess;

namespace BrasaRa.ScormEngineIntegration
{
	/// <summary>
	/// Provides database methods for BrasaRa architecture.
	/// </summary>
	public class VelreVioDataAccess : Database
	{
		/// <summary> 
		/// Returns details for user_id.
		/// </summary>
		/// <param name="userId">user identifier</param>
		/// <returns>DataSet with user information on table 0.</returns>
		public DataSet UserRetrieve(int userId)
		{
			SqlParameter[] param = new SqlParameter[1]
			{
				new SqlParameter("@ID", userId)
			};
			// The user's details are on table 0 of the returned DataSet.
			return GetDataSet("[dbo].[User_Retrieve]", param);
		}

		/// <summary>  
		/// Returns completion details for a specific user + course + attempt.
		/// </summary>
		/// <remarks>
		/// Data is returned from Scorm_SS_Completions.
		/// Dataset will contain no records if no attempt is found.
		/// </remarks>
		/// <param name="userId">user identifier</param>
		/// <param name="trainingCourseId">course identifier</param>
		/// <param name="trainingCoursePackageNumber">current package number</param>
		/// <param name="attemptId">attempt number (starts at 1)</param>
		/// <returns>DataSet with scorm_ss_completions record.</returns>
		public DataSet ScormCompletionRetrieveByAttempt(int userId, int trainingCourseId, int trainingCoursePackageNumber, int attemptId)
		{
			SqlParameter[] param = new SqlParameter[4]
			{
				new SqlParameter("@UserID", userId),
				new SqlParameter("@TrainingCourseID", trainingCourseId),
				new SqlParameter("@TrainingCoursePackageNumber", trainingCoursePackageNumber),
				new SqlParameter("@AttemptID", attemptId)
			};
			// An unknown user, course, package or attempt yields a DataSet with no records rather
			// than an error.
			return GetDataSet("[dbo].[Scorm_SS_Completion_RetrieveByAttempt]", param);
		}

		/// <summary>  
		/// Rolls up training course statustics
		/// </summary>
		/// <param name="userId">user identifier</param>
		/// <param name="trainingCourseId">course identifier</param>
		/// <param name="trainingCoursePackageNumber">current package number</param>
		/// <param name="attemptId">attempt number (starts at 1)</param>
		/// <param name="totalSecondsTracked">current total amount of seconds tracked during session</param>
		/// <returns>true if the roll up succeeded; false otherwise.</returns>
		public bool ScormRollUp(int userId, int trainingCourseId, int trainingCoursePackageNumber, int attemptId, long totalSecondsTracked)
		{
			bool returnValue;

			try
			{
				// A returned value of zero maps to false and any nonzero value to true; -1 is
				// passed to GetInt32 ahead of the procedure name.
				returnValue = System.Convert.ToBoolean(GetInt32(-1, "[dbo].[usp_scorm_SS_RollUp]",
					new SqlParameter("@user_id", userId),
					new SqlParameter("@training_course_id", trainingCourseId),
					new SqlParameter("@training_course_package_number", trainingCoursePackageNumber),
					new SqlParameter("@attempt_id", attemptId),
					new SqlParameter("@total_seconds_tracked", totalSecondsTracked)));
			}
			catch (Exception)
			{
				// Any failure of the roll-up call, including a database error, is reported as
				// false rather than thrown.
				returnValue = false;
			}
			return returnValue;
		}

		/// <summary>  
		/// Logs course interaction for a specific scorm_ss_completions record.
		/// </summary>
		public int ScormInteractionAdd(int scormSsCompletionId, string interactionId, string questionType, string description, string correctResponse,
							  string learnerResponse, string result, long latency, DateTime timeStampUtc, double weighting, int interactionIndex)
		{
			
			// -1 means no interaction was recorded; it also seeds the output parameter's value and
			// type.
			int returnValue = -1;

			SqlParameter[] param = new SqlParameter[12] {
				new SqlParameter("@ID", returnValue),
				new SqlParameter("@Scorm_SS_CompletionID", scormSsCompletionId),
				new SqlParameter("@InteractionID", interactionId),
				new SqlParameter("@QuestionType", questionType),
				new SqlParameter("@Description", description),
				new SqlParameter("@CorrectResponse", correctResponse),
				new SqlParameter("@LearnerResponse", learnerResponse),
				new SqlParameter("@Result", result),
				new SqlParameter("@Latency", latency),
				new SqlParameter("@TimeStampUTC", timeStampUtc),
				new SqlParameter("@Weighting", weighting),
				new SqlParameter("@InteractionIndex", interactionIndex) };

			// Must be set before execution so the stored procedure can write the new row's ID back
			// into this parameter.
			param[0].Direction = ParameterDirection.Output;

			// The ID is read only when exactly one row is reported affected; any other count
			// leaves the result at -1.
			if (this.ExecuteNonQuery("[dbo].[Scorm_SS_Interactions_Add]", param) == 1)
			{
				try
				{
					// Convert.ToInt32 throws on a non-convertible value, and the catch turns that
					// into -1 as well.
					returnValue = System.Convert.ToInt32(param[0].Value);
				}
				catch (Exception)
				{
					returnValue = -1;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Left empty because no test code
		/// </summary>
		public override void TestDatabaseVersion()
		{

		}
	}
}
