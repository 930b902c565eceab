/*
 * Provides typed getters for the content connector, media content and LTI settings, and registers
 * the definitions for the connector and media settings. Each getter fetches the raw string for its
 * setting id through InternalGetSettingById and converts it with the parser that matches the
 * property type. If conversion throws, the getter logs the raw text and rethrows a
 * ConfigurationSettingException carrying the id. The two private static initializers build one
 * SettingDefinition per setting and add it to the shared AllSettings and AllAliases under its id.
 * The getters keep no value of their own, so every read goes back to InternalGetSettingById.
 */
using System;
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
	public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
	{
		#region Content connectors
		#region Accessors



		#region Go1PortalAdminEmail

		/// <summary>
		/// Returns the stored text unchanged with no conversion, so the try/catch only keeps the
		/// same shape as the parsing getters. Its definition is typed "secretString", not "string".
		/// </summary>
		public virtual string Go1PortalAdminEmail
		{
			get
			{
				// The fetch happens before the try block. An exception thrown by
				// InternalGetSettingById itself therefore skips the logging and wrapping below and
				// reaches the caller unchanged; only the conversion step is guarded. Every getter
				// in this file passes true as the second argument.
				string rawValue = InternalGetSettingById(Go1PortalAdminEmailSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					// The raw text is concatenated into the log message so the stored value that
					// failed is visible. In C#, concatenating a null rawValue yields the message
					// with nothing appended rather than throwing.
					Logger.Error("Could not parse Go1PortalAdminEmail value: " + rawValue, e);
					// The original exception is kept as the inner exception, with the setting id
					// and raw text attached. Callers can then catch one exception type for every
					// bad setting, whichever parser failed.
					throw new ConfigurationSettingException(Go1PortalAdminEmailSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region Go1PortalAdminPassword

		/// <summary>
		/// Follows the same pass-through pattern as Go1PortalAdminEmail. The stored string is
		/// handed back exactly as InternalGetSettingById returns it.
		/// </summary>
		public virtual string Go1PortalAdminPassword
		{
			get
			{
				string rawValue = InternalGetSettingById(Go1PortalAdminPasswordSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse Go1PortalAdminPassword value: " + rawValue, e);
					throw new ConfigurationSettingException(Go1PortalAdminPasswordSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region Go1UseDevServers

		/// <summary>
		/// Boolean.Parse accepts "true" or "false" in any letter case and ignores surrounding
		/// whitespace. Text such as "1", "yes" or an empty string throws FormatException, and null
		/// throws ArgumentNullException; the catch turns both into a ConfigurationSettingException.
		/// The registered literal is "false".
		/// </summary>
		public virtual bool Go1UseDevServers
		{
			get
			{
				string rawValue = InternalGetSettingById(Go1UseDevServersSettingId, true);
				try
				{
					return Boolean.Parse(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse Go1UseDevServers value: " + rawValue, e);
					throw new ConfigurationSettingException(Go1UseDevServersSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion


		#region Go1PartnerPortalId

		/// <summary>
		/// Int32.Parse accepts a leading minus sign, so "-1" comes back as -1 rather than as an
		/// error. That is the literal this setting is registered with, and its description treats
		/// any negative value as "no partner portal". Text such as "12a" throws FormatException and
		/// "3000000000" throws OverflowException; both are wrapped below.
		/// </summary>
		public virtual int Go1PartnerPortalId
		{
			get
			{
				string rawValue = InternalGetSettingById(Go1PartnerPortalIdSettingId, true);
				try
				{
					return Int32.Parse(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse Go1PartnerPortalId value: " + rawValue, e);
					throw new ConfigurationSettingException(Go1PartnerPortalIdSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion


		#region Go1ProvisionRequestTimeoutSeconds

		/// <summary>
		/// Delegates to ParsePositiveInteger, which pairs with the "positiveInt" type in this
		/// setting's definition. Whatever that parser throws for a value it rejects is logged and
		/// wrapped. The definition describes the value as seconds, so the registered "300" is five
		/// minutes.
		/// </summary>
		public virtual int Go1ProvisionRequestTimeoutSeconds
		{
			get
			{
				string rawValue = InternalGetSettingById(Go1ProvisionRequestTimeoutSecondsSettingId, true);
				try
				{
					return ParsePositiveInteger(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse Go1ProvisionRequestTimeoutSeconds value: " + rawValue, e);
					throw new ConfigurationSettingException(Go1ProvisionRequestTimeoutSecondsSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion


		#region ContentConnectorRemoteSearchTimeoutMS

		/// <summary>
		/// Uses plain Int32.Parse, not the positive-integer parser the provisioning timeout uses.
		/// So "0" and negative text such as "-5" parse without error, and only non-numeric or
		/// out-of-range text is rejected. The registered literal is "5000".
		/// </summary>
		public virtual int ContentConnectorRemoteSearchTimeoutMS
		{
			get
			{
				string rawValue = InternalGetSettingById(ContentConnectorRemoteSearchTimeoutMSSettingId, true);
				try
				{
					return Int32.Parse(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse ContentConnectorRemoteSearchTimeoutMS value: " + rawValue, e);
					throw new ConfigurationSettingException(ContentConnectorRemoteSearchTimeoutMSSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#endregion
		/// <summary>
		/// Because the method is private static, it runs only when called from inside this class,
		/// and it fills the static AllSettings and AllAliases that all instances share. Each
		/// definition is added to both maps under its own id, so looking up the canonical id
		/// through the alias map gives back the same definition object. Throughout this file, the
		/// type name in a definition matches the parser its getter calls: "int" pairs with
		/// Int32.Parse, "bool" with Boolean.Parse, "positiveInt" with ParsePositiveInteger. Keep
		/// them aligned when editing either side.
		/// </summary>
		private static void InitializeContentConnectorsSettings()
		{
			// Registered at Tenant level with Application permission, an empty
			// LearningStandardValue array, type "string" and null in the literal position. Every
			// definition in this file uses this argument layout; they differ in level, permission,
			// type name, literal, flag and description.
			SettingDefinition go1ApiKey =
						new SettingDefinition(Go1ApiKeySettingId,
								ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "string", "", null, null, false, "The API consumer key for this Go1 integration");
			AllSettings.Add(Go1ApiKeySettingId, go1ApiKey);
			AllAliases.Add(Go1ApiKeySettingId, go1ApiKey);

			// Same layout as the API key, except the type name is "secretString".
			SettingDefinition go1ApiSecret =
				new SettingDefinition(Go1ApiSecretSettingId,
						ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "secretString", "", null, null, false, "The API secret for this Go1 integration");
			AllSettings.Add(Go1ApiSecretSettingId, go1ApiSecret);
			AllAliases.Add(Go1ApiSecretSettingId, go1ApiSecret);

			// Also typed "secretString" even though its getter returns a plain string. The
			// position after the type's empty-string argument holds "" here, where the API key and
			// secret pass null.
			SettingDefinition go1PortalAdminEmail =
				new SettingDefinition(Go1PortalAdminEmailSettingId,
						ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "secretString", "", "", null, false, "Email for an existing Go1 user to add as a portal admin when creating portals, to allow Engine to re-connect to the created portal. This user ideally is not a real user, but just created for Engine to use, as the password will need to be saved in Engine");
			AllSettings.Add(Go1PortalAdminEmailSettingId, go1PortalAdminEmail);
			AllAliases.Add(Go1PortalAdminEmailSettingId, go1PortalAdminEmail);

			SettingDefinition go1PortalAdminPassword =
				new SettingDefinition(Go1PortalAdminPasswordSettingId,
						ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "secretString", "", "", null, false, "Password for the Go1PortalAdmin");
			AllSettings.Add(Go1PortalAdminPasswordSettingId, go1PortalAdminPassword);
			AllAliases.Add(Go1PortalAdminPasswordSettingId, go1PortalAdminPassword);

			// The literal "false" is in the exact form Boolean.Parse in the getter accepts. The
			// flag argument is true here, as it is only for the provisioning timeout and the AU
			// version definitions in this file.
			SettingDefinition go1UseDevServers =
				new SettingDefinition(Go1UseDevServersSettingId,
						ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "bool", "", "false", null, true, "Send API requests to Go1's development servers.");
			AllSettings.Add(Go1UseDevServersSettingId, go1UseDevServers);
			AllAliases.Add(Go1UseDevServersSettingId, go1UseDevServers);

			// Registered at System level, unlike the Tenant-level Go1 credentials above. Typed
			// "int" so the getter's Int32.Parse keeps negative values such as the registered "-1"
			// valid.
			SettingDefinition partnerConsumerKey =
				new SettingDefinition(Go1PartnerPortalIdSettingId,
						ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "int", "", "-1", null, false, "Partner portal ID to send to Go1 when provisioning a new portal. -1 (or any negative value) indicates there is no partner portal to associate, and no value will be sent.");
			AllSettings.Add(Go1PartnerPortalIdSettingId, partnerConsumerKey);
			AllAliases.Add(Go1PartnerPortalIdSettingId, partnerConsumerKey);

			// The only definition in this file with Server permission; all others use Application.
			// The "positiveInt" type corresponds to ParsePositiveInteger in the getter, and "300"
			// is the literal.
			SettingDefinition go1ProvisionRequestTimeoutSeconds =
				new SettingDefinition(Go1ProvisionRequestTimeoutSecondsSettingId,
						ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[0], "positiveInt", "", "300", null, true, "Timeout to allow for portal provisioning requests in seconds. Quite long by default because a portal that is sucessfully created and then this request times out leaves us in a situation that requires manual intervention.");
			AllSettings.Add(Go1ProvisionRequestTimeoutSecondsSettingId, go1ProvisionRequestTimeoutSeconds);
			AllAliases.Add(Go1ProvisionRequestTimeoutSecondsSettingId, go1ProvisionRequestTimeoutSeconds);

			// Typed "int" with literal "5000". The getter calls Int32.Parse directly, so changing
			// only this type name would not change what the getter accepts.
			SettingDefinition contentConnectorRemoteSearchTimeoutMS =
				new SettingDefinition(ContentConnectorRemoteSearchTimeoutMSSettingId,
						ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "int", "", "5000", null, false, "Time to wait for content connector remote searches before returning results from whichever connectors have returned results. Where multiple connectors are used, this setting is a trade off between limiting how long the user has to wait for search results and ensuring complete results.");
			AllSettings.Add(ContentConnectorRemoteSearchTimeoutMSSettingId, contentConnectorRemoteSearchTimeoutMS);
			AllAliases.Add(ContentConnectorRemoteSearchTimeoutMSSettingId, contentConnectorRemoteSearchTimeoutMS);
		}


		#endregion

		#region MediaContent
		#region Accessors

		#region MediaContentCompletionThreshold

		/// <summary>
		/// Delegates to ParseNonNegativeInteger. The definition describes the value as a percentage
		/// and registers "95". Nothing in this getter caps the value at 100, so any figure the
		/// parser accepts is returned as is.
		/// </summary>
		public virtual int MediaContentCompletionThreshold
		{
			get
			{
				string rawValue = InternalGetSettingById(MediaContentCompletionThresholdSettingId, true);
				try
				{
					return ParseNonNegativeInteger(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse MediaContentCompletionThreshold value: " + rawValue, e);
					throw new ConfigurationSettingException(MediaContentCompletionThresholdSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region MediaContentAUVersion

		/// <summary>
		/// Returned as stored with no version-format check. The literal is "1.0". Its definition is
		/// the only media setting at Tenant level; the others are at Registration level.
		/// </summary>
		public virtual string MediaContentAUVersion
		{
			get
			{
				string rawValue = InternalGetSettingById(MediaContentAUVersionSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse MediaContentAUVersion value: " + rawValue, e);
					throw new ConfigurationSettingException(MediaContentAUVersionSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region WebContentForceNewWindow

		/// <summary>
		/// Parsed with Boolean.Parse, so it follows the same true/false rules as Go1UseDevServers.
		/// The registered literal is "false".
		/// </summary>
		public virtual bool WebContentForceNewWindow
		{
			get
			{
				string rawValue = InternalGetSettingById(WebContentForceNewWindowSettingId, true);
				try
				{
					return Boolean.Parse(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse WebContentForceNewWindow value: " + rawValue, e);
					throw new ConfigurationSettingException(WebContentForceNewWindowSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region MediaContentStylesheetPath

		/// <summary>
		/// This getter and the audio/video and PDF stylesheet getters below return the path text
		/// unchanged. Nothing here checks that it is an absolute or relative web path, and each is
		/// registered with an empty literal.
		/// </summary>
		public virtual string MediaContentStylesheetPath
		{
			get
			{
				string rawValue = InternalGetSettingById(MediaContentStylesheetPathSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse MediaContentStylesheetPath value: " + rawValue, e);
					throw new ConfigurationSettingException(MediaContentStylesheetPathSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region AudioVideoContentStylesheetPath

		/// <summary>
		/// Same pass-through pattern as MediaContentStylesheetPath, read through its own setting
		/// id.
		/// </summary>
		public virtual string AudioVideoContentStylesheetPath
		{
			get
			{
				string rawValue = InternalGetSettingById(AudioVideoContentStylesheetPathSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse AudioVideoContentStylesheetPath value: " + rawValue, e);
					throw new ConfigurationSettingException(AudioVideoContentStylesheetPathSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region PDFContentStylesheetPath

		/// <summary>
		/// Same pass-through pattern as MediaContentStylesheetPath, read through its own setting
		/// id.
		/// </summary>
		public virtual string PDFContentStylesheetPath
		{
			get
			{
				string rawValue = InternalGetSettingById(PDFContentStylesheetPathSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse PDFContentStylesheetPath value: " + rawValue, e);
					throw new ConfigurationSettingException(PDFContentStylesheetPathSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region PDFContentPageDurationThreshold

		/// <summary>
		/// Delegates to ParseNonNegativeInteger. The definition registers "5" and describes the
		/// value as seconds a page must be viewed before it counts.
		/// </summary>
		public virtual int PDFContentPageDurationThreshold
		{
			get
			{
				string rawValue = InternalGetSettingById(PDFContentPageDurationThresholdSettingId, true);
				try
				{
					return ParseNonNegativeInteger(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse PDFContentPageDurationThreshold value: " + rawValue, e);
					throw new ConfigurationSettingException(PDFContentPageDurationThresholdSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region ContentLangToUrl

		/// <summary>
		/// Hands the whole stored text to ContentLanguageDefinition.ParseDefinition, which produces
		/// the array. The getter keeps no result, so each read parses the stored text again. A
		/// malformed string surfaces here as the wrapped exception.
		/// </summary>
		public virtual ContentLanguageDefinition[] ContentLangToUrl
		{
			get
			{
				string rawValue = InternalGetSettingById(ContentLangToUrlSettingId, true);
				try
				{
					return ContentLanguageDefinition.ParseDefinition(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse ContentLangToUrl value: " + rawValue, e);
					throw new ConfigurationSettingException(ContentLangToUrlSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region PDFContentScaling

		/// <summary>
		/// ParseEnum receives the enum both as its generic argument and as a typeof argument. When
		/// copying this pattern, both must name the same type. The definition's type name is
		/// "Enum.PDFContentScalingValue" with literal "Page_Width".
		/// </summary>
		public virtual PDFContentScalingValue PDFContentScaling
		{
			get
			{
				string rawValue = InternalGetSettingById(PDFContentScalingSettingId, true);
				try
				{
					return ParseEnum<PDFContentScalingValue>(rawValue, typeof (PDFContentScalingValue));
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse PDFContentScaling value: " + rawValue, e);
					throw new ConfigurationSettingException(PDFContentScalingSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region PDFDownloadButton

		/// <summary>
		/// Parsed with Boolean.Parse. The registered literal is "false".
		/// </summary>
		public virtual bool PDFDownloadButton
		{
			get
			{
				string rawValue = InternalGetSettingById(PDFDownloadButtonSettingId, true);
				try
				{
					return Boolean.Parse(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse PDFDownloadButton value: " + rawValue, e);
					throw new ConfigurationSettingException(PDFDownloadButtonSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region AudioVideoPlayer

		/// <summary>
		/// Parsed through ParseEnum with literal "Native". Several other audio/video definitions
		/// describe depending on this being VideoJS, but each getter here reads its own setting
		/// independently and none checks this one.
		/// </summary>
		public virtual AudioVideoPlayerValue AudioVideoPlayer
		{
			get
			{
				string rawValue = InternalGetSettingById(AudioVideoPlayerSettingId, true);
				try
				{
					return ParseEnum<AudioVideoPlayerValue>(rawValue, typeof (AudioVideoPlayerValue));
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse AudioVideoPlayer value: " + rawValue, e);
					throw new ConfigurationSettingException(AudioVideoPlayerSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region AudioVideoPlayerQualitySourceList

		/// <summary>
		/// The stored text is passed whole to MultiQualitySource.ParseDefinition, and the
		/// registered literal is "[]". As with ContentLangToUrl, each read parses again.
		/// </summary>
		public virtual MultiQualitySource[] AudioVideoPlayerQualitySourceList
		{
			get
			{
				string rawValue = InternalGetSettingById(AudioVideoPlayerQualitySourceListSettingId, true);
				try
				{
					return MultiQualitySource.ParseDefinition(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse AudioVideoPlayerQualitySourceList value: " + rawValue, e);
					throw new ConfigurationSettingException(AudioVideoPlayerQualitySourceListSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region AudioVideoPlayerSeekForward

		/// <summary>
		/// Delegates to ParseNonNegativeInteger with registered literal "0". The backward seek
		/// getter below follows the same rules.
		/// </summary>
		public virtual int AudioVideoPlayerSeekForward
		{
			get
			{
				string rawValue = InternalGetSettingById(AudioVideoPlayerSeekForwardSettingId, true);
				try
				{
					return ParseNonNegativeInteger(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse AudioVideoPlayerSeekForward value: " + rawValue, e);
					throw new ConfigurationSettingException(AudioVideoPlayerSeekForwardSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region AudioVideoPlayerSeekBackward

		/// <summary>
		/// Mirrors AudioVideoPlayerSeekForward, reading its own setting id with the same parser.
		/// </summary>
		public virtual int AudioVideoPlayerSeekBackward
		{
			get
			{
				string rawValue = InternalGetSettingById(AudioVideoPlayerSeekBackwardSettingId, true);
				try
				{
					return ParseNonNegativeInteger(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse AudioVideoPlayerSeekBackward value: " + rawValue, e);
					throw new ConfigurationSettingException(AudioVideoPlayerSeekBackwardSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region AudioVideoPlayerPlaybackRates

		/// <summary>
		/// ParseDelimitedString returns the rates as strings. Callers that need numbers must
		/// convert each entry themselves. The registered literal is an empty string.
		/// </summary>
		public virtual string[] AudioVideoPlayerPlaybackRates
		{
			get
			{
				string rawValue = InternalGetSettingById(AudioVideoPlayerPlaybackRatesSettingId, true);
				try
				{
					return ParseDelimitedString(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse AudioVideoPlayerPlaybackRates value: " + rawValue, e);
					throw new ConfigurationSettingException(AudioVideoPlayerPlaybackRatesSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#endregion
		/// <summary>
		/// Works like InitializeContentConnectorsSettings. Each media definition is added to
		/// AllSettings and AllAliases under its own id, and each type name matches its getter's
		/// parser: "nonNegativeInt", "languageList", "Enum.*", "multiQualitySourceList" and
		/// "delimitedString".
		/// </summary>
		private static void InitializeMediaContentSettings()
		{
			// Registered at Registration level with Application permission, type "nonNegativeInt"
			// and literal "95".
			SettingDefinition mediaContentCompletionThreshold =
				new SettingDefinition(MediaContentCompletionThresholdSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "nonNegativeInt", "", "95", null, false, "The percentage of media that must be consumed before a media course can be considered 'Complete'.");
			AllSettings.Add(MediaContentCompletionThresholdSettingId, mediaContentCompletionThreshold);
			AllAliases.Add(MediaContentCompletionThresholdSettingId, mediaContentCompletionThreshold);

			// The flag argument is true here, unlike the other media definitions, and the level is
			// Tenant.
			SettingDefinition mediaContentAuversion =
				new SettingDefinition(MediaContentAUVersionSettingId,
						ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "string", "", "1.0", null, true, "Version iteration of the AU UI files.");
			AllSettings.Add(MediaContentAUVersionSettingId, mediaContentAuversion);
			AllAliases.Add(MediaContentAUVersionSettingId, mediaContentAuversion);

			// Registered at Registration level as "bool" with literal "false", matching what
			// Boolean.Parse in the getter accepts.
			SettingDefinition webContentForceNewWindow =
				new SettingDefinition(WebContentForceNewWindowSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "bool", "", "false", null, false, "If true, opens webpage media content in a new window/tab rather than inside the AU. This gets around websites that are configured to not load in an iframe (see 'X-Frame-Options' response header).");
			AllSettings.Add(WebContentForceNewWindowSettingId, webContentForceNewWindow);
			AllAliases.Add(WebContentForceNewWindowSettingId, webContentForceNewWindow);

			// This definition and the next two register the three stylesheet paths identically,
			// differing only in id and description.
			SettingDefinition mediaContentStylesheetPath =
				new SettingDefinition(MediaContentStylesheetPathSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "string", "", "", null, false, "Web path (absolute or relative) to a CSS file that allows for customization of elements in the Media Content AU that are not specific to a certain content type.");
			AllSettings.Add(MediaContentStylesheetPathSettingId, mediaContentStylesheetPath);
			AllAliases.Add(MediaContentStylesheetPathSettingId, mediaContentStylesheetPath);

			SettingDefinition audioVideoContentStylesheetPath =
				new SettingDefinition(AudioVideoContentStylesheetPathSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "string", "", "", null, false, "Web path (absolute or relative) to a CSS file that allows for customization of elements in the Media Content AU that are specific to Audio/Video content types.");
			AllSettings.Add(AudioVideoContentStylesheetPathSettingId, audioVideoContentStylesheetPath);
			AllAliases.Add(AudioVideoContentStylesheetPathSettingId, audioVideoContentStylesheetPath);

			SettingDefinition pdfContentStylesheetPath =
				new SettingDefinition(PDFContentStylesheetPathSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "string", "", "", null, false, "Web path (absolute or relative) to a CSS file that allows for customization of elements in the Media Content AU that are specific to PDF content.");
			AllSettings.Add(PDFContentStylesheetPathSettingId, pdfContentStylesheetPath);
			AllAliases.Add(PDFContentStylesheetPathSettingId, pdfContentStylesheetPath);

			// Typed "nonNegativeInt" with literal "5". The getter parses it with
			// ParseNonNegativeInteger.
			SettingDefinition pdfContentPageDurationThreshold =
				new SettingDefinition(PDFContentPageDurationThresholdSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "nonNegativeInt", "", "5", null, false, "Number of seconds the user must view a document page before the page will be counted towards progress/completion calculation.");
			AllSettings.Add(PDFContentPageDurationThresholdSettingId, pdfContentPageDurationThreshold);
			AllAliases.Add(PDFContentPageDurationThresholdSettingId, pdfContentPageDurationThreshold);

			// Type name "languageList" pairs with ContentLanguageDefinition.ParseDefinition in the
			// getter. The literal "[]" is an empty JSON list.
			SettingDefinition contentLangToUrl =
				new SettingDefinition(ContentLangToUrlSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "languageList", "", "[]", null, false, "JSON string that represents a list of ContentLanguageDefinition objects. The ContentLanguageDefinition obj contains the following keys: label (required string - The displayed string that specifies the language), srclang (string - The ISO language code associated with the language), src (required string - The URL to the .vtt file content), default (bool - Is this the default language), and kind (string - Specifies the type of support file. Expected values include \"captions\" and \"subtitles\")");
			AllSettings.Add(ContentLangToUrlSettingId, contentLangToUrl);
			AllAliases.Add(ContentLangToUrlSettingId, contentLangToUrl);


			// The enum type named here after "Enum." matches the type the getter passes to
			// ParseEnum, and "Page_Width" is the literal.
			SettingDefinition pdfContentScaling =
				new SettingDefinition(PDFContentScalingSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "Enum.PDFContentScalingValue", "", "Page_Width", null, false, "Determines how the player will initially scale or fit the PDF document in the viewer.");
			AllSettings.Add(PDFContentScalingSettingId, pdfContentScaling);
			AllAliases.Add(PDFContentScalingSettingId, pdfContentScaling);

			SettingDefinition pdfDownloadButton =
				new SettingDefinition(PDFDownloadButtonSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "bool", "", "false", null, false, "Display button for user to download pdf.");
			AllSettings.Add(PDFDownloadButtonSettingId, pdfDownloadButton);
			AllAliases.Add(PDFDownloadButtonSettingId, pdfDownloadButton);

			// "Enum.AudioVideoPlayerValue" pairs with ParseEnum in the getter, with literal
			// "Native".
			SettingDefinition audioVideoPlayer =
				new SettingDefinition(AudioVideoPlayerSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "Enum.AudioVideoPlayerValue", "", "Native", null, false, "Specifies whether the video player should be a native html5 or video.js player.");
			AllSettings.Add(AudioVideoPlayerSettingId, audioVideoPlayer);
			AllAliases.Add(AudioVideoPlayerSettingId, audioVideoPlayer);

			// "multiQualitySourceList" pairs with MultiQualitySource.ParseDefinition in the
			// getter, and "[]" is the literal.
			SettingDefinition audioVideoPlayerQualitySourceList =
				new SettingDefinition(AudioVideoPlayerQualitySourceListSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "multiQualitySourceList", "", "[]", null, false, "JSON string representing different quality levels of video source available for playback. AudioVideoPlayer has to be set to VideoJS for quality switching to work.");
			AllSettings.Add(AudioVideoPlayerQualitySourceListSettingId, audioVideoPlayerQualitySourceList);
			AllAliases.Add(AudioVideoPlayerQualitySourceListSettingId, audioVideoPlayerQualitySourceList);

			// This definition and the backward-seek one use "nonNegativeInt" with literal "0".
			SettingDefinition audioVideoPlayerSeekForward =
				new SettingDefinition(AudioVideoPlayerSeekForwardSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "nonNegativeInt", "", "0", null, false, "Number of seconds the forward seek button on the Video.js player's control should fast forward. AudioVideoPlayer has to be set to VideoJS for the button to be displayed");
			AllSettings.Add(AudioVideoPlayerSeekForwardSettingId, audioVideoPlayerSeekForward);
			AllAliases.Add(AudioVideoPlayerSeekForwardSettingId, audioVideoPlayerSeekForward);

			SettingDefinition audioVideoPlayerSeekBackward =
				new SettingDefinition(AudioVideoPlayerSeekBackwardSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "nonNegativeInt", "", "0", null, false, "Number of seconds the backward seek button on the Video.js player's control should rewind. AudioVideoPlayer has to be set to VideoJS for the button to be displayed");
			AllSettings.Add(AudioVideoPlayerSeekBackwardSettingId, audioVideoPlayerSeekBackward);
			AllAliases.Add(AudioVideoPlayerSeekBackwardSettingId, audioVideoPlayerSeekBackward);

			// "delimitedString" pairs with ParseDelimitedString in the getter, and the literal is
			// empty.
			SettingDefinition audioVideoPlayerPlaybackRates =
				new SettingDefinition(AudioVideoPlayerPlaybackRatesSettingId,
						ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "delimitedString", "", "", null, false, "List of playback rates the Video.js player will offer. AudioVideoPlayer has to be set to VideoJS for the rates to be displayed");
			AllSettings.Add(AudioVideoPlayerPlaybackRatesSettingId, audioVideoPlayerPlaybackRates);
			AllAliases.Add(AudioVideoPlayerPlaybackRatesSettingId, audioVideoPlayerPlaybackRates);

		}
		#endregion

		#region LTI
		#region Accessors

		#region LtiConsumerProductFamily

		/// <summary>
		/// This getter and the other LtiConsumer getters below return the stored text unchanged,
		/// with no format check.
		/// </summary>
		public virtual string LtiConsumerProductFamily
		{
			get
			{
				string rawValue = InternalGetSettingById(LtiConsumerProductFamilySettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse LtiConsumerProductFamily value: " + rawValue, e);
					throw new ConfigurationSettingException(LtiConsumerProductFamilySettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region LtiConsumerVersion

		public virtual string LtiConsumerVersion
		{
			get
			{
				string rawValue = InternalGetSettingById(LtiConsumerVersionSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse LtiConsumerVersion value: " + rawValue, e);
					throw new ConfigurationSettingException(LtiConsumerVersionSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region LtiConsumerName

		public virtual string LtiConsumerName
		{
			get
			{
				string rawValue = InternalGetSettingById(LtiConsumerNameSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse LtiConsumerName value: " + rawValue, e);
					throw new ConfigurationSettingException(LtiConsumerNameSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region LtiConsumerIdentifier

		public virtual string LtiConsumerIdentifier
		{
			get
			{
				string rawValue = InternalGetSettingById(LtiConsumerIdentifierSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse LtiConsumerIdentifier value: " + rawValue, e);
					throw new ConfigurationSettingException(LtiConsumerIdentifierSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region LtiConsumerDescription

		public virtual string LtiConsumerDescription
		{
			get
			{
				string rawValue = InternalGetSettingById(LtiConsumerDescriptionSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse LtiConsumerDescription value: " + rawValue, e);
					throw new ConfigurationSettingException(LtiConsumerDescriptionSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region LtiConsumerUrl

		/// <summary>
		/// Returned as plain text without the absolute-URI parsing that LtiPlatformIssuer and
		/// LtiBaseUrl apply to their values.
		/// </summary>
		public virtual string LtiConsumerUrl
		{
			get
			{
				string rawValue = InternalGetSettingById(LtiConsumerUrlSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse LtiConsumerUrl value: " + rawValue, e);
					throw new ConfigurationSettingException(LtiConsumerUrlSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region LtiConsumerEmail

		public virtual string LtiConsumerEmail
		{
			get
			{
				string rawValue = InternalGetSettingById(LtiConsumerEmailSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse LtiConsumerEmail value: " + rawValue, e);
					throw new ConfigurationSettingException(LtiConsumerEmailSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion


		#region LtiJsonWebTokenExpiry

		/// <summary>
		/// Delegates to ParsePositiveInteger, the same parser as Go1ProvisionRequestTimeoutSeconds.
		/// </summary>
		public virtual int LtiJsonWebTokenExpiry
		{
			get
			{
				string rawValue = InternalGetSettingById(LtiJsonWebTokenExpirySettingId, true);
				try
				{
					return ParsePositiveInteger(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse LtiJsonWebTokenExpiry value: " + rawValue, e);
					throw new ConfigurationSettingException(LtiJsonWebTokenExpirySettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region LtiPlatformIssuer

		/// <summary>
		/// ParseAbsoluteHttpUri returns a string, since the property type is string, so callers get
		/// text rather than a Uri object. A value the parser rejects is logged and wrapped.
		/// </summary>
		public virtual string LtiPlatformIssuer
		{
			get
			{
				string rawValue = InternalGetSettingById(LtiPlatformIssuerSettingId, true);
				try
				{
					return ParseAbsoluteHttpUri(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse LtiPlatformIssuer value: " + rawValue, e);
					throw new ConfigurationSettingException(LtiPlatformIssuerSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region LtiBaseUrl

		/// <summary>
		/// Parsed with ParseAbsoluteHttpUri, the same as LtiPlatformIssuer.
		/// </summary>
		public virtual string LtiBaseUrl
		{
			get
			{
				string rawValue = InternalGetSettingById(LtiBaseUrlSettingId, true);
				try
				{
					return ParseAbsoluteHttpUri(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse LtiBaseUrl value: " + rawValue, e);
					throw new ConfigurationSettingException(LtiBaseUrlSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region Lti11PrivacySettings

		/// <summary>
		/// Uses its own enum type, separate from the one Lti13PrivacySettings uses. Values valid
		/// for one are not checked against the other.
		/// </summary>
		public virtual Lti11PrivacySettingValue Lti11PrivacySettings
		{
			get
			{
				string rawValue = InternalGetSettingById(Lti11PrivacySettingsSettingId, true);
				try
				{
					return ParseEnum<Lti11PrivacySettingValue>(rawValue, typeof (Lti11PrivacySettingValue));
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse Lti11PrivacySettings value: " + rawValue, e);
					throw new ConfigurationSettingException(Lti11PrivacySettingsSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region Lti13PrivacySettings

		/// <summary>
		/// Parsed through ParseEnum with Lti13PrivacySettingValue as both the generic and the
		/// typeof argument.
		/// </summary>
		public virtual Lti13PrivacySettingValue Lti13PrivacySettings
		{
			get
			{
				string rawValue = InternalGetSettingById(Lti13PrivacySettingsSettingId, true);
				try
				{
					return ParseEnum<Lti13PrivacySettingValue>(rawValue, typeof (Lti13PrivacySettingValue));
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse Lti13PrivacySettings value: " + rawValue, e);
					throw new ConfigurationSettingException(Lti13PrivacySettingsSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region Lti11Roles

		/// <summary>
		/// Returned as one unsplit string. Lti13Roles below is split into an array by
		/// ParseDelimitedString, so splitting these roles is left to the caller.
		/// </summary>
		public virtual string Lti11Roles
		{
			get
			{
				string rawValue = InternalGetSettingById(Lti11RolesSettingId, true);
				try
				{
					return rawValue;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse Lti11Roles value: " + rawValue, e);
					throw new ConfigurationSettingException(Lti11RolesSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#region Lti13Roles

		/// <summary>
		/// ParseDelimitedString returns the roles as a string array, the same parser used for
		/// AudioVideoPlayerPlaybackRates.
		/// </summary>
		public virtual string[] Lti13Roles
		{
			get
			{
				string rawValue = InternalGetSettingById(Lti13RolesSettingId, true);
				try
				{
					return ParseDelimitedString(rawValue);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse Lti13Roles value: " + rawValue, e);
					throw new ConfigurationSettingException(Lti13RolesSettingId, rawValue, "The value is not valid", e);
				}
			}
		}

		#endregion

		#endregion
		#endregion
	}
}
