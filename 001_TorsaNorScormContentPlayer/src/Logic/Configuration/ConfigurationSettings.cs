using System;
using System.Collections.Generic;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
	/// <summary>
	/// Contains all hand-written settings specific to a configuration level, #System/#Tenant/#Registration
	/// </summary>
	public class ConfigurationSettings : GeneratedConfigurationSettings, IPackageSettings, IRegistrationSettings, ITenantSettings, ISystemSettings, IBaseSettings, ISpecialSettings
	{
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ConfigurationSettings));
		public ConfigurationSettings(IKeyValueStore store, ConfigurationSettingsLevel level) : base(store, level)
		{
		}

		public override ConfiguredAccount[] XapiBasicAccounts
		{
			get
			{
				var accounts = base.XapiBasicAccounts;
				// If TinCanRootAccount is set, add it in to the list to be processed
				// Since the Root Account is an authority for every LRS it shouldn't affect permissions
				var rootAccount = TinCanRootAccount;
				if (string.IsNullOrEmpty(rootAccount))
				{
					return accounts;
				}
				// One extra slot so the root account always sits first at index 0, ahead of every
				// configured account, which keep their order.
				var accsWithRoot = new ConfiguredAccount[accounts.Length + 1];
				// Names are inconsequential since all accounts can be used as roots
				accsWithRoot[0] = ConfiguredAccount.ParseAccount(rootAccount + ":root", null, null);
				for (var i = 0; i < accounts.Length; i++)
				{
					accsWithRoot[i + 1] = accounts[i];
				}
				return accsWithRoot;
			}
		}

		public override string SystemHomepageUrl
		{
			get
			{
				// Validated on every read, so an invalid value fails at each access and is logged
				// each time.
				var url = base.SystemHomepageUrl;
				try
				{
					// This will throw UriFormatException if it's not a valid absolute uri
					// Verify it's valid by attempting to construct the proper url string using it as a base
					BaseConfigurationSettings.ParseAbsoluteHttpUri(url);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse SystemHomepageUrl value: " + url, e);
					throw new ConfigurationSettingException(SystemHomepageUrlSettingId, url, "The value is not valid", e);
				}
				return url;
			}
		}

		public string SchemaPrefix
		{
			get
			{
				var schema = DatabaseSchema;
				// Qualifies table names, e.g. "dbo" gives "dbo."; an empty schema yields "" so
				// names stay unqualified.
				if (!string.IsNullOrEmpty(schema)) return schema + ".";
				return "";
			}
		}

		public string LaunchPageUrl
		{
			get { return Implementation.GetScormEngineUrl("UrlToCentralLaunchPage", "defaultui/launch"); }
		}

		/// <summary>
		/// Value of setting with id app.BadPlayerXapiErrorMessages. The setting has no definition among the generated
		/// ones, so it is read from the stores as given; unset, the list is empty.
		/// </summary>
		public string[] BadPlayerXapiErrorMessages
		{
			get
			{
				SettingValueInfo value = GetFromStore(new List<string> { "app.BadPlayerXapiErrorMessages" });
				return value == null ? new string[0] : ParseDelimitedString(value.Value);
			}
		}

		public bool IsXapiFilesPathProvided
		{
			get { return IsSettingProvided(XapiFilesPathSettingId);}
		}

		public bool IsPlayerDebugLogsStorageLocationProvided
		{
			get { return IsSettingProvided(PlayerDebugLogsStorageLocationSettingId); }
		}

		public static ICollection<string> GetAllTinCanFilesPaths()
		{
			// A set, so configurations that resolve to the same path list it only once.
			ICollection<string> allXapiPaths = new HashSet<string>();
			foreach (var config in ExternalConfiguration.CreateAll())
			{
				string xapiPath = Implementation.GetTinCanFilesPath(config);
				allXapiPaths.Add(xapiPath);
			}
			return allXapiPaths;
		}

		public override string PreviousEncryptionPassword
		{
			get
			{
				var prev = base.PreviousEncryptionPassword;
				// Rejects a previous password without a current one, since it is only meaningful
				// while encryption stays on; a previous password alone, or none at all, passes
				// through.
				if (!string.IsNullOrEmpty(prev) && string.IsNullOrEmpty(EncryptionPassword))
				{
					throw new ConfigurationSettingException(PreviousEncryptionPasswordSettingId,
						"Set EncryptionPassword if using Previous encryption password. " +
						"If intending to turn off encryption, set the appropriate Encrypt... settings to false instead.");
				}
				return prev;
			}
		}
	}
}
