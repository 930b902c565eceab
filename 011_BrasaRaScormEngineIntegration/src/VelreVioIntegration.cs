namespace BrasaRa.ScormEngineIntegration
{
	using System;
	using System.Globalization;
	using System.Net;
	using System.Net.Security;
	using System.Threading;
	using System.Security.Cryptography.X509Certificates;
	using System.Configuration;
	using System.Data;
	using System.Web;
	using Velviro.DataAccess;

	using TorsaNor.ScormContentPlayer.Logic;

	/// <summary>
	/// VelreVioIntegration class
	/// </summary>
	public class VelreVioIntegration : TorsaNor.ScormContentPlayer.Logic.DefaultIntegration
	{
		/// <summary>
		/// Makes this the engine's integration (the site's start creates it once), unless the engine has one already.
		/// </summary>
		public VelreVioIntegration()
		{
			// Only the first instance registers itself. Later instances leave the engine's
			// existing integration in place.
			if (!TorsaNor.ScormContentPlayer.Logic.Integration.HasIntegrationLoaded)
			{
				TorsaNor.ScormContentPlayer.Logic.Integration.Implementation = this;
			}
		}


		/// <summary>
		/// This gets added to the RedirectOnExitUrl via GetRedirectOnExitUrl 
		/// which gets passed to the IM/CP engine. It is used in the js for exitActionRedirect, 
		/// and it tells the player where to send the user when their content is finished.
		/// </summary>
		public const string DefaultRedirectOnExitUrl = "../../Utilities/CloseCurrentBrowserWindow.htm";

		/// <summary>
		/// The completion status id of a course that was completed successfully.
		/// </summary>
		protected const int CompletedSuccessfully = 101;

		/// <summary>
		/// The client database's connection string is represented in the configuration files by this constant.
		/// </summary>
		public const string DatabaseLibrary = "default";

		public override string GetConfigurationSetting(string settingName)
		{
			switch (settingName)
			{
				case "StoreRuntimeDataAsLob":
					return "false";
				case "AllowedRequests":
					// Every name in SecureMethod is allowed, joined with commas and ordered by
					// underlying value. Adding a member to that enum allows it here with no
					// further change.
					return string.Join(",", Enum.GetNames(typeof(SecureMethod)));
				case "SystemDatabaseConnectionString":
				// The system and tenant connection strings both resolve to the one client
				// database. A missing setting throws rather than falling back.
				case "TenantDatabaseConnectionString":
					return GetVelreVioConnectionString();
				case "DataPersistenceEngine":
					// Each setting below reads the appSettings key of the same name first and uses
					// the shown default only when that key is absent.
					return GetWebConfigAppSettingOrDefault(settingName, "sqlserver");
				case "RedirectOnExitUrl":
					return GetWebConfigAppSettingOrDefault(settingName, GetVelreVioUrl() + "/Utilities/CloseCurrentBrowserWindow.htm");
				case "ModernPlayerCustomizationScriptUrl":
					return GetWebConfigAppSettingOrDefault(settingName, GetVelreVioUrl() + "/RusticiEngineUS/ModernPlayerCustomization.js");
				case "xAPIEnabled":
					return GetWebConfigAppSettingOrDefault(settingName, bool.FalseString);
				case "PlayerCommMaxFailedSubmissions":
					// Values are returned as strings, so numbers and booleans must stay in a form
					// the engine can parse.
					return GetWebConfigAppSettingOrDefault(settingName, "2");
				case "PlayerCommCommitFrequency":
					// 180000 ms is three minutes. It matches DefaultCommCommitFrequency, so change
					// both together.
					return GetWebConfigAppSettingOrDefault(settingName, "180000");

				case "LogicIntegrationAssemblyName":
					return GetWebConfigAppSettingOrDefault(settingName, "BrasaRa.ScormEngineIntegration");
				case "LogicIntegrationClassName":
					return GetWebConfigAppSettingOrDefault(settingName, "BrasaRa.ScormEngineIntegration.VelreVioIntegration");
				case "EncryptionPassword":
					return GetWebConfigAppSettingOrDefault(settingName, "ENCRYPTION_PASSWORD_PLACEHOLDER");
				case "CyririoEngineUrl":
					return GetWebConfigAppSettingOrDefault(settingName, GetVelreVioUrl() + "/RusticiEngine/");
				case "CyririoEngineScriptsUrl":
					return GetWebConfigAppSettingOrDefault(settingName, GetVelreVioUrl() + "/RusticiEngine/scripts");
				case "UrlToLaunchHistoryControlResources":
					return GetWebConfigAppSettingOrDefault(settingName, GetVelreVioUrl() + "/RusticiEngine/scripts/EngineUtils/LaunchHistoryControlResources");
				case "SystemHomepageUrl":
					return GetWebConfigAppSettingOrDefault(settingName, "http://www.velviro.com/");
				case "TinCanContentProtectedUseBasicAuthForward":
					return GetWebConfigAppSettingOrDefault(settingName, bool.TrueString);
				case "CentralAiccRequestProcessorUrl":
					// The resolved url is logged at debug level before it is returned.
					string centralAiccRequestProcessorUrl = GetWebConfigAppSettingOrDefault(settingName, GetVelreVioUrl() + "/RusticiEngine/ProcessAiccRequest.aspx");
					Logger.Debug("'" + settingName + "'='" + centralAiccRequestProcessorUrl + "'");
					return centralAiccRequestProcessorUrl;
				case "EnableExternalIdEncryption":
					return GetWebConfigAppSettingOrDefault(settingName, bool.TrueString);

				// Any setting not listed here comes from the base integration.
				default:
					return base.GetConfigurationSetting(settingName);
			}
		}


		/// <summary>
		/// Data access to the VelreVio database.
		/// </summary>
		protected VelreVioDataAccess VelreVioDb = new VelreVioDataAccess();


		/// <summary>
		/// This method retrieves the connection string for the client's database.
		/// </summary>
		/// <returns>Client database connection string.</returns>
		public static string GetVelreVioConnectionString()
		{
			string connectionString = ConfigurationManager.AppSettings["ConnectionString"];

			// Only an absent key throws. A key with an empty value is returned as it is.
			if (connectionString == null)
			{
				string message = "Could not find the database connection string. Ensure setting is in web.config.";
				Logger.Fatal(message);
				throw new Exception(message);
			}

			return connectionString;
		}


		/// <summary>
		/// Set the culture of the thread performing the current request, if possible.
		/// </summary>
		/// <param name="request">Web Request</param>
		public override void SetCulture(System.Web.HttpRequest request)
		{
			Logger.Debug("STARTED");

			string cultureCode = null;

			try
			{
				// Culture settings for the IM/CP engine only need to happen once per request. The engine itself sets
				// the culture during authentication for web service requests.
				if (request.UserLanguages != null)
				{
					// With no Accept-Language header nothing changes. An empty list selects the
					// invariant culture.
					if (request.UserLanguages.Length > 0)
					{
						// Use the highest language only (UserLanguages is an array of lang codes, highest first)
						cultureCode = request.UserLanguages[0].Split(';')[0];
						// Only the UI culture is set. Number and date formatting on the thread
						// keep the thread's CurrentCulture.
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cultureCode);
					}
					else
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
					}
				}
			}
			catch (Exception ex)
			{
				// An unknown culture code throws here. It is logged so a bad header never fails
				// the request.
				Logger.Error("setting with a cultureCode of '" + cultureCode + "', setting to InvariantCulture: " + ex.Message);
			}
			Logger.Debug("FINISHED");
		}

		/// <summary>
		/// Get the launch type for the specified course when no specific configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default launch type</returns>
		public override LaunchType DefaultScoLaunchType(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			// Courses with no configuration of their own launch in a frameset.
			return new LaunchType(LaunchTypeValue.FRAMESET);
		}

		/// <summary>
		/// Indicates if the help option should be shown in the player's navigation controls for the specified course 
		/// when no specific configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default setting</returns>
		public override YesNo DefaultShowHelp(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			return new YesNo(YesNoValue.NO);
		}

		/// <summary>
		/// Indicates if progress ui should be displayed for the specified course when no specific
		/// configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default setting</returns>
		public override YesNo DefaultShowProgressBar(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			return new YesNo(YesNoValue.NO);
		}

		/// <summary>
		/// Indicates the communication commit frequency for the specified course when no specific configuration 
		/// for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default communication commit frequency in milliseconds</returns>
		public override int DefaultCommCommitFrequency(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			// 180000 ms is three minutes, the same as the PlayerCommCommitFrequency default.
			return 180000;
		}

		/// <summary>
		/// Indicates if attempt status should be displayed for the specific course when no specific
		/// configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default setting</returns>
		public override StatusDisplay DefaultStatusDisplay(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			return new StatusDisplay(StatusDisplayValue.COMPLETION_ONLY);
		}

		/// <summary>
		/// Indicates how a learner's aggregated status (top level status) will be determined for the specified course when no specific
		/// configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default status/pass-fail rollup method</returns>
		public override StatusRollupMethod DefaultStatusRollupMode(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			// Multi-SCO packages complete only when every unit is complete. A single SCO reports
			// its own status.
			StatusRollupMethod statusMethod = new StatusRollupMethod(StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE, 0);
			if (singleSco) {
				statusMethod = new StatusRollupMethod(StatusRollupMethodValue.STATUS_PROVIDED_BY_COURSE, 0);
			}
			return statusMethod;
		}

		/// <summary>
		/// Indicates if the flow/choice navigation for the table of contents should be available for the specified 
		/// course when no specific configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default setting</returns>
		public override YesNo DefaultEnableChoiceNav(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			// Table-of-contents choice navigation is on by default, while flow navigation
			// (DefaultEnableFlowNav) is off.
			return new YesNo(YesNoValue.YES);
		}


		/// <summary>
		/// Indicates how the inherited score for the specified course will be calculated when no specific
		/// configuration for it exists. Inherited score is typically utilized only when SCORM
		/// Sequencing is turned off. In the case of sequencing being on, the score rollup methods
		/// included with the sequencing engine will be used. Although unable to represent rollup methods
		/// for sequencing via this integration, it's important for the integration to be able to supply a
		/// default inherited score rollup when SCORM Sequencing is turned off or when a SCO does not
		/// indicate its own rollup method.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default score rollup method</returns>
		public override ScoreRollupMethod DefaultScoreRollupMode(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			// The base default stays for multi-SCO packages. A single SCO supplies its own score.
			ScoreRollupMethod scoreMethod = base.DefaultScoreRollupMode(learningStandard, singleSco, externalConfig);

			if (singleSco) {
				scoreMethod = new ScoreRollupMethod(ScoreRollupMethodValue.SCORE_PROVIDED_BY_COURSE, 1);
			}

			return scoreMethod;
		}

		/// <summary>
		/// Indicates if the close item should be shown for the specified course when no specific
		/// configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default setting</returns>
		public override YesNo DefaultShowCloseItem(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			return new YesNo(YesNoValue.NO);
		}

		/// <summary>
		/// Indicates if the flow/next/previous navigation for the specified course should be enabled when 
		/// no specific configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default setting</returns>
		public override YesNo DefaultEnableFlowNav(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			return new YesNo(YesNoValue.NO);
		}

		/// <summary>
		/// Indicates the application's response when the learner attempts to navigate to disabled (but visible) 
		/// content in the navigation tree when no specific configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default invalid menu item action</returns>
		public override InvalidMenuItemAction DefaultInvalidMenuItemAction(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			// Disabled items in the navigation tree are still shown.
			return new InvalidMenuItemAction(InvalidMenuItemActionValue.SHOW);
		}

		/// <summary>
		/// The desired height in relationship to the browser window for the specified course when no specific
		/// configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default height in pixels</returns>
		public override int DefaultDesiredHeight(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			// Together with DefaultDesiredWidth this gives a 1024 x 768 default window.
			return 768;
		}

		/// <summary>
		/// The desired width in relationship to the browser window for the specified course when no specific
		/// configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default width in pixels</returns>
		public override int DefaultDesiredWidth(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			return 1024;
		}

		/// <summary>
		/// Indicates if the normal player title bar should be shown for the specified course when no specific
		/// configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default setting</returns>
		public override YesNo DefaultShowTitleBar(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			return new YesNo(YesNoValue.NO);
		}

		/// <summary>
		/// Indicates if the player Nav Bar should be shown for the specified course when no specific
		/// configuration for it exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default Nav Bar display setting</returns>
		public override YesNo DefaultShowNavBar(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			return new YesNo(YesNoValue.YES);
		}

		/// <summary>
		/// Indicates if the standard finish button should be shown when no specific configuration 
		/// for a course exists.
		/// </summary>
		/// <param name="learningStandard">Specific learning standard in use for the package</param>
		/// <param name="singleSco">Indicates if the package is a single SCO package</param>
		/// <param name="externalConfig">The external configuration object.</param>
		/// <returns>Default finish button display setting</returns>
		public override YesNo DefaultShowFinishButton(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
		{
			return new YesNo(YesNoValue.YES);
		}

		/// <summary>
		/// In SCORM 2004, shared data can be shared by users who are in different global objective scopes.  This method 
		/// maps the externalReg object into a global objective scope.  The Activity Data Interface (Shared Data)
		/// uses this to group shared data that can be shared by users in the same global objective scope.
		/// This implementation uses the userId as the global objective scope, which means 
		/// the shared data will not be shared.
		/// </summary>
		/// <param name="externalReg">File that has additional information about the user</param>
		/// <param name="externalConfig">Configuration about the courses</param>
		/// <returns></returns>
		public override string GetGlobalObjectiveScopeFromExternalRegId(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
		{
			Logger.Debug("STARTED");
            // InvariantCulture keeps the scope string the same whatever UI culture SetCulture
            // chose for the request.
            string globalObjectiveScope = this.GetVelreVioRegistrationId(externalReg).UserId.ToString(CultureInfo.InvariantCulture);
			Logger.Debug("FINISHED");
			return globalObjectiveScope;
		}

		#region Rollup Methods
	    /// <summary>
	    /// Runs only from RollupRegistration when the rollup is flagged as an exit. Each call
	    /// writes one interaction row for every interaction the registration holds at that moment.
	    /// Any failure is logged and swallowed.
	    /// </summary>
	    public void RollupRegistrationAtExit(RollupRegistrationData rollup)
	    {
	        Logger.Debug("STARTED");


            // The cast runs outside the try block, so a registration id of the wrong type throws
            // to the caller instead of being logged and swallowed like the failures below.
            VelreVioRegistrationId externalRegId = GetVelreVioRegistrationId(rollup.ExternalReg);
	        try
	        {
	            Registration reg = ScormEngineManager.Implementation.GetRegistration(rollup.ExternalReg, rollup.ExternalConfig);
                DataSet ds = VelreVioDb.ScormCompletionRetrieveByAttempt(externalRegId.UserId, externalRegId.TrainingCourseId, externalRegId.TrainingCoursePackageNumber, externalRegId.AttemptId);
	            int id;
	            try
	            {
	                // If there is no completion row for this attempt, or its ID cannot be
	                // converted, -1 is used. Interactions are still written, with -1 as the
	                // completion id.
	                id = Convert.ToInt32(ds.Tables[0].Rows[0]["ID"]);
	            }
	            catch (Exception)
	            {
	                id = -1;
	            }

	            foreach (Activity act in reg.Activities)
	            {
                    // Activities without runtime data, or with no interactions, add nothing.
                    if (act.RunTime != null && act.RunTime.Interactions.Length > 0)
	                {
                        foreach (ActivityRunTimeInteraction interaction in act.RunTime.Interactions)
	                    {
	                        string correctResponses = string.Empty;
                            // Correct responses are joined with no separator, so ["a", "b"] is
                            // stored as "ab".
                            foreach (string correctResponse in interaction.CorrectResponses)
	                        {
	                            correctResponses += correctResponse;
	                        }

                            // A null description or learner response is stored as an empty string,
                            // never as null.
                            VelreVioDb.ScormInteractionAdd(id, interaction.Id, interaction.Type.Value.ToString(), interaction.Description.InnerString ?? string.Empty,
                                correctResponses, interaction.LearnerResponse.InnerString ?? string.Empty, interaction.Result.Value.ToString(),
                                interaction.Latency.Value, interaction.TimestampUtc.Value, interaction.Weighting, interaction.InteractionIndex);
	                    }
	                }
	            }
	        }
	        catch (Exception ex)
	        {
	            Logger.Error(ex.Message);
	        }
	        Logger.Debug("FINISHED");
	    }

		/// <summary>
		/// Rolls up the registration's tracked time into the VelreVio database and, when the course
		/// has been completed successfully, notifies the site about the completion.
		/// </summary>
		/// <param name="rollup">Rollup data of the registration</param>
		public override void RollupRegistration(RollupRegistrationData rollup)
		{
			Logger.Debug("STARTED");

			long totalSecondsTracked = rollup.Summary.TotalSecondsTracked;
			VelreVioRegistrationId externalRegId = GetVelreVioRegistrationId(rollup.ExternalReg);
			// Completion is checked only when the time rollup reports success. The exit-time
			// interaction rollup below runs either way.
			bool rolledUp = VelreVioDb.ScormRollUp(externalRegId.UserId, externalRegId.TrainingCourseId, externalRegId.TrainingCoursePackageNumber, externalRegId.AttemptId, totalSecondsTracked);
			if (rolledUp)
			{
				DataSet ds = VelreVioDb.ScormCompletionRetrieveByAttempt(externalRegId.UserId, externalRegId.TrainingCourseId, externalRegId.TrainingCoursePackageNumber, externalRegId.AttemptId);
				// A null or non-numeric status becomes 0 and counts as not completed. Only status
				// id 101 triggers the notifications.
				if (BrasaRa.DataObjects.ExtensionMethods.ToInt(ds.Tables[0].Rows[0]["CompletionStatusID"], 0) == CompletedSuccessfully)
				{
					DateTime completionDate;
					try
					{
						// A missing or unparseable completion date becomes DateTime.MinValue
						// rather than stopping the notifications.
						completionDate = Convert.ToDateTime(ds.Tables[0].Rows[0]["completion_date"]);
					}
					catch (Exception)
					{
						completionDate = DateTime.MinValue;
					}
					// SpecifyKind only relabels the value as UTC. The clock value is unchanged, so
					// the stored date is treated as already being UTC.
					DateTime completionDateUtc = DateTime.SpecifyKind(completionDate, DateTimeKind.Utc);

					try
					{
						string hostname = ConfigurationManager.AppSettings["hostname"];
						Uri uri = HttpContext.Current.Request.Url;
						// Builds {scheme}://{hostname}{applicationPath}/WebServices/Training.asmx.
						// The scheme comes from the current request and the host from the
						// "hostname" app setting.
						string trainingServiceUrl = uri.Scheme + "://" + hostname + HttpContext.Current.Request.ApplicationPath + "/WebServices/Training.asmx";
						VelreVioTrainingWS.Training trainingService = new VelreVioTrainingWS.Training { Url = trainingServiceUrl };
						// The completion notice gets the date as read, while the learning plan
						// update gets the same value labelled as UTC.
						trainingService.SendCourseCompletionNotifications(externalRegId.TrainingCourseId, externalRegId.UserId, completionDate);
						trainingService.UpdateLearningPlanProgressForCourseCompletion(externalRegId.TrainingCourseId, externalRegId.UserId, completionDateUtc);
					}
					catch (Exception ex)
					{
						Logger.Error(ex.Message);
					}
				}
			}

			// IsExit is nullable, and a null value is treated as not an exit.
			if (rollup.IsExit != null && rollup.IsExit.Value)
			{
				RollupRegistrationAtExit(rollup);
			}

			Logger.Debug("FINISHED");
		}

	    #endregion Rollup Methods


		/// <summary>
		/// Process content content exits, typically (but not necessarily) occuring via JavaScript or equivalent client side 
		/// scripting, redirecting users after content exits to specialized locations is a useful service
		/// that can be provided by the integration. Relative paths may work, but it's safer to pass in
		/// fully qualified urls to a specific location. Ok to provide null values, typically the default
		/// value will be provide by the caller.
		/// </summary>
		/// <param name="externalReg">File that has additional information about the user</param>
		/// <param name="externalConfig">Configuration about the courses</param>
		/// <returns>A valid file based uri to an exit html file</returns>
		public override string GetRedirectOnExitUrl(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
		{
			// The registration is not used. The redirect depends only on the request and the
			// configuration.
			return GetRedirectOnExitUrl(externalConfig);
		}

		/// <summary>
		/// Process content content exits, typically (but not necessarily) occuring via JavaScript or equivalent client side 
		/// scripting, redirecting users after content exits to specialized locations is a useful service
		/// that can be provided by the integration. Relative paths may work, but it's safer to pass in
		/// fully qualified urls to a specific location. Ok to provide null values, typically the default
		/// value will be provide by the caller.
		/// </summary>
		/// <param name="externalConfig">Configuration about the courses</param>
		/// <returns>A valid file based uri to an exit html file</returns>
		public override string GetRedirectOnExitUrl(ExternalConfiguration externalConfig)
		{
			Logger.Debug("STARTED");

			// A RedirectOnExitUrl in the query string overrides the default, but only if it points
			// to this site. A missing value uses the relative default.
			var redirectOnExitUrl =
				HttpContext.Current.Request.QueryString["RedirectOnExitUrl"] ?? DefaultRedirectOnExitUrl;
			// A rejected value falls back to the default instead of failing the launch.
			if (!IsSiteRedirectUrl(redirectOnExitUrl))
			{
				Logger.Error("Ignoring RedirectOnExitUrl that does not point to this site: " + redirectOnExitUrl);
				redirectOnExitUrl = DefaultRedirectOnExitUrl;
			}
			Logger.Debug("RedirectOnExitUrl = " + redirectOnExitUrl);

			Logger.Debug("FINISHED");

			return redirectOnExitUrl;
		}

		/// <summary>
		/// Checks that a redirect url is an http(s) url on this site, either relative or absolute.
		/// </summary>
		/// <param name="url">Redirect url</param>
		/// <returns>True when the url resolves to this site.</returns>
		private static bool IsSiteRedirectUrl(string url)
		{
			// Any control character (CR, LF, tab and so on) rejects the url before parsing.
			// Otherwise it could be stripped during parsing or split the log line written for it.
			foreach (char c in url)
			{
				if (char.IsControl(c))
				{
					return false;
				}
			}

			Uri requestUrl = HttpContext.Current.Request.Url;
			Uri target;
			// A relative url resolves against the current request url, so the relative default
			// passes this check. An absolute url is taken as it is.
			if (!Uri.TryCreate(requestUrl, url, out target))
			{
				return false;
			}
			// Only http and https targets are allowed, so schemes such as javascript: or file: are
			// refused.
			if (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps)
			{
				return false;
			}
			// Authority includes the port, so the same host on a different port does not match
			// here.
			if (string.Equals(target.Authority, requestUrl.Authority, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			// A second accepted authority is the configured site root. It can differ from the
			// request authority when the "hostname" setting names another host.
			Uri siteUrl;
			return Uri.TryCreate(GetVelreVioUrl(), UriKind.Absolute, out siteUrl)
				&& string.Equals(target.Authority, siteUrl.Authority, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Sets the course level customizations for a specific registration by ALSO modifying package properties
		/// </summary>
		/// <param name="reg">The specific registration to customizing, NOTE: Make sure the registration object does not have valid external ID!</param>
		/// <param name="externalConfig">Configuration object for the specific player launch</param>
		public override void CustomizeRegistration(Registration reg, ExternalConfiguration externalConfig)
		{
			// Delegates with no external registration id, so the overload below must accept a null
			// externalReg.
			CustomizeRegistration(reg, null, externalConfig);
		}

		/// <summary>
		/// Sets the course level customizations for a specific registration by ALSO modifying package properties
		/// </summary>
		/// <param name="reg">The specific registration to customizing, NOTE: Make sure the registration object does not have valid external ID!</param>
		/// <param name="externalReg">File that has additional information about the learner, NOTE: May be null</param>
		/// <param name="externalConfig">Configuration object for the specific player launch</param>
		public override void CustomizeRegistration(Registration reg, ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
		{
			Logger.Debug("STARTED");

			// Customize SCORM 1.2 prereqs
			this.CustomizeRegistrationForScorm12PreReqs(reg, externalConfig);

			VelreVioConfiguration config = GetVelreVioConfiguration(externalConfig);
			// In-frame mode overrides the package properties so the course shows no tree, nav bar,
			// help or finish button.
			if (config.InFrameNoNavNoToc) {
				// Hide the course structure
				reg.Package.Properties.ShowCourseStructure = new YesNo(false);

				// Turn off everything else that makes no sense in-frame
				reg.Package.Properties.CourseStructureStartsOpen = new YesNo(false);
				reg.Package.Properties.ShowNavBar = new YesNo(false);
				reg.Package.Properties.ShowHelp = new YesNo(false);
				reg.Package.Properties.ShowFinishButton = new YesNo(false);

				// In-frame launches always use a frameset and always start at the first SCO.
				reg.Package.Properties.ScoLaunchType = new LaunchType(LaunchTypeValue.FRAMESET);
				reg.Package.Properties.AlwaysFlowToFirstSco = new YesNo(true);
			}

			Logger.Debug("StartSco = " + config.StartSco);
			// The first activity whose external identifier matches StartSco becomes the suspended
			// activity. With no match, SuspendedActivity keeps its prior value.
			if (!string.IsNullOrEmpty(config.StartSco)) {
				foreach (Activity activity in reg.Activities) {
					if (activity.ScormObject.ExternalIdentifier == config.StartSco) {
						// The object's ID is a hash/GUID that is concatenated with the registration ID
						// we're just concerned with the registration's ID
						reg.SuspendedActivity = activity.DatabaseIdentifier;
						break;
					}
				}

				Logger.Debug("Registration's SuspendActivity is now " + reg.SuspendedActivity);
			}

			Logger.Debug("FINISHED");
		}

		/// <summary>
		/// Assigns the security certificate policy used for communication with external web servers.
		/// Certificates are only accepted when they validate without errors; configure the OS to trust
		/// any certificate you use, including your LMS' web site certificates.
		/// </summary>
		public override void AssignSecurityCertificatePolicy(ExternalConfiguration externalConfig)
		{
			// ServicePointManager is process-wide, so this callback applies to every outgoing
			// HTTPS call in the application domain. Each call adds one more handler.
			ServicePointManager.ServerCertificateValidationCallback += ((o, cert, chain, errors) => errors == SslPolicyErrors.None);
		}

		/// <summary>
		/// This method maps the external packageId object into a path url to the course on disk.
		/// </summary>
		/// <param name="externalPackageId">External Package Id</param>
		/// <param name="externalConfig">External Configuration</param>
		/// <returns>
		/// URL to the directory containing the player_config.xml and any other files referenced in it.
		/// </returns>
		public override string GetPathToPackage(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
		{
			Logger.Debug("STARTED");
			VelreVioConfiguration config = GetVelreVioConfiguration(externalConfig);
			VelreVioPackageId packageId = GetVelreVioPackageId(externalPackageId);

            // For example, a virtual path "/files" and package number 42 give "/files/42".
            string path = string.Format("{0}/{1}", config.VirtualPathToTrainingCourseFileAttachments, packageId.TrainingCoursePackageNumber);

			Logger.Debug("path=" + path);
			Logger.Debug("FINISHED");
			return path;
		}

		/// <summary>
		/// Gathers information about the learner from the LMS for the registration represented by the external 
		/// registration id object. Typically the Logic.Learner object is loaded from the database but 
		/// can include web service calls.
		/// </summary>
		/// <param name="externalReg">File that has additional information about the user</param>
		/// <param name="externalConfig">Configuration about the courses</param>
		/// <returns>An VelreVio Learner object</returns>
		public override Learner GetLearnerInformation(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
		{
			// A UserId of zero or less returns this fixed learner. A positive id with no user row
			// throws instead.
			Learner learner = new Learner("ScormTestUser", "ScormTesterFirstName", "ScormTesterLastName");
			Logger.Debug("STARTED");
			VelreVioRegistrationId externalRegId = GetVelreVioRegistrationId(externalReg);
			if (externalRegId.UserId > 0)
			{
				DataSet dataSet = VelreVioDb.UserRetrieve(externalRegId.UserId);
				// A null result, an empty table list and an empty table are all treated as "user
				// not found".
				if (dataSet == null || dataSet.Tables.Count < 1 || dataSet.Tables[0].Rows.Count < 1)
				{
					throw new ScormContentPlayerApplicationException("Failed to find user: " + externalRegId.UserId);
				}
				DataRow datarow = dataSet.Tables[0].Rows[0];
				// Null columns become empty strings through ToString on DBNull.
				learner = new Learner(datarow["networkalias"].ToString(), datarow["firstname"].ToString(), datarow["lastname"].ToString());
			}
			Logger.Debug("FINISHED");
			return learner;
		}

		/// <summary>
		/// This method returns an instance of the external package id object for your integration. 
		/// This object has no constructor, so the integration is responsible for instantaiting the 
		/// package id object for the caller.
		/// </summary>
		/// <returns>External Package Id Object</returns>
		public override ExternalPackageId GetExternalPackageIdObject()
		{
			return new VelreVioPackageId();
		}

		/// <summary>
		/// This method returns an instance of the external configuration object for your integration. 
		/// This object has no constructor, so the integration is responsible for instantaiting the 
		/// configuration object for the caller.
		/// </summary>
		/// <returns>External Configuration Object</returns>
		public override ExternalConfiguration GetExternalConfigurationObject()
		{
			return new VelreVioConfiguration();
		}

		/// <summary>
		/// This method returns an instance of the external registration id object for your integration. 
		/// This object has no constructor, so the integration is responsible for instantaiting the 
		/// registration id object for the caller.
		/// </summary>
		/// <returns>External registration Id Object</returns>
		public override ExternalRegistrationId GetExternalRegistrationIdObject()
		{
			return new VelreVioRegistrationId();
		}

		/// <summary>
		/// This method converts a RegistrationID external Id object into the VelreVio specific external 
		/// registration id object.
		/// </summary>
		/// <param name="externalReg">External Registration Object</param>
		/// <returns>VelreVio external registration Object</returns>
		protected VelreVioRegistrationId GetVelreVioRegistrationId(ExternalRegistrationId externalReg)
		{
			// Both null and an object of another type throw. Callers never receive null.
			VelreVioRegistrationId scormRegistrationid = externalReg as VelreVioRegistrationId;
			if (scormRegistrationid == null) {
				throw new ScormContentPlayerApplicationException("The external registration id argument was not a valid VelreVioRegistrationId object.");
			}
			return scormRegistrationid;
		}

		/// <summary>
		/// This method converts a Configuration external configuration object into the VelreVio specific 
		/// external configuration object.
		/// </summary>
		/// <param name="externalConfig">External Confign</param>
		/// <returns>VelreVio Configuration</returns>
		protected VelreVioConfiguration GetVelreVioConfiguration(ExternalConfiguration externalConfig)
		{
			VelreVioConfiguration siteConfig = externalConfig as VelreVioConfiguration;
			if (siteConfig == null) {
				throw new ScormContentPlayerApplicationException("The external configuration argument was not a valid VelreVioConfiguration object.");
			}
			return siteConfig;
		}

		/// <summary>
		/// This method converts an External Package id into the VelreVio specific External Package 
		/// id object.
		/// </summary>
		/// <param name="externalPackageId">External Package Id</param>
		/// <returns>External Package Id</returns>
		protected VelreVioPackageId GetVelreVioPackageId(ExternalPackageId externalPackageId)
		{
			VelreVioPackageId siteExternalPackageId = externalPackageId as VelreVioPackageId;
			if (siteExternalPackageId == null) {
				throw new ScormContentPlayerApplicationException("The external package id argument was not a valid VelreVioPackageId object.");
			}
			return siteExternalPackageId;
		}


		/// <summary>
		/// A common setting used to prevent SCORM 1.2 courses from being
		/// sequenced. This method sets all of the prerequisists fields to nothing
		/// so the course is not sequenced, unless the UseScorm12PreReqs setting is turned on.
		/// </summary>
		/// <param name="reg"></param>
		/// <param name="externalConfig"></param>
		protected void CustomizeRegistrationForScorm12PreReqs(Registration reg, ExternalConfiguration externalConfig)
		{
			Logger.Debug("STARTED");
			// An absent setting means "False". Parsing ignores case, and text that is not "true"
			// or "false" throws a FormatException.
			bool useScorm12PreReqs = bool.Parse(GetConfigurationSetting("UseScorm12PreReqs", "False"));
			
			// Only SCORM 1.2 packages have their prerequisites cleared. Other standards keep their
			// sequencing.
			if (reg.Package.LearningStandard.IsScorm12() && useScorm12PreReqs == false) 
			{
				foreach (LearningObject learningObject in reg.Package.AllLearningObjects.Values)
				{
					learningObject.Prerequisites = string.Empty;
				}
			}

			Logger.Debug("FINISHED");
		}

		/// <summary>
		/// This method get the value for the setting or returns the default value is no key. 
		/// </summary>
		/// <param name="settingName">Web setting name.</param>
		/// <param name="defaultValue">Default setting value.</param>
		/// <returns>Web.config setting or default value if no key.</returns>
		protected string GetWebConfigAppSettingOrDefault(string settingName, string defaultValue)
		{
			string settingValue = defaultValue;
			// A key present with an empty value returns the empty string, not the default.
			if (ConfigurationManager.AppSettings[settingName] != null) {
				settingValue = ConfigurationManager.AppSettings[settingName];
			}
			return settingValue;
		}

		/// <summary>
		/// This method returns the root of the VelreVio (scheme, host and application path).
		/// </summary>
		/// <returns>A VelreVio root url.</returns>
		protected static string GetVelreVioUrl() {

			// Normally, just run off of the website itself
			if (!IsDevServer()) {
				// The EngineWeb rewriter will perform some weirdness with the URL just as it's going in to
				// the IIS processing pipeline so when we're running in-process, this whacky code is needed
				// to pull the real URL from the underlying HttpContext
				Uri uri = HttpContext.Current.Request.Url;

				// The scheme always follows the current request, even when the host comes from
				// configuration.
				string scheme = uri.Scheme;

				string hostname = ConfigurationManager.AppSettings["hostname"];
				// A blank "hostname" falls back to the request authority, which includes any port.
				// It is logged as an error each time.
				if (string.IsNullOrWhiteSpace(hostname)) {
					Logger.Error("The AppSettings section of web.config or app.config must contain a key named \"hostname\" and the value must be set for the site, for example 'www.velrevio.example'.");
					hostname = HttpContext.Current.Request.Url.Authority;
				}
				string appPath = HttpContext.Current.Request.ApplicationPath;

				// Build it up
				return scheme + "://" + hostname + appPath;
			}

			// In developer scenarios, use the loopback address. The integration
			// is being plugged in to a web server that's completely separate from
			// the engine service.
			//
			// This allows us to bypass the shenanigans with the Engine rewriter.
			return GetDevServerLoopbackAddress();
		}

		#region Development Server Helper Methods

		/// <summary>
		/// This method checks for the X-Dev-Server header to determine if we're
		/// being used through the development modroute.exe server.
		/// </summary>
		private static bool IsDevServer()
		{
			// All three must hold: a live HttpContext, a local request, and the header equal to
			// exactly "yes" (the comparison is case-sensitive).
			return HttpContext.Current != null && HttpContext.Current.Request.IsLocal && HttpContext.Current.Request.Headers.Get("X-Dev-Server") == "yes";
		}


		private static string GetDevServerLoopbackAddress()
		{
			// Returned as sent. If the header is absent the result is null.
			return HttpContext.Current.Request.Headers.Get("X-Dev-Server-Loopback");
		}
		
		#endregion
	}
}
