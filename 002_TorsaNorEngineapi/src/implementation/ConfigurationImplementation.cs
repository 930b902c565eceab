using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.definition;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.Engine.api.implementation
{
	/// <summary>
	///     Implementation of the Configuration api by TorsaNor.Engine.api.definition.IConfiguration
	/// </summary>
	public class ConfigurationImplementation : ApiBaseImplementation, IConfiguration
	{

		/// <summary>
		/// One instance is created per ConfigurationImplementation and handles the v2
		/// encrypted-settings update.
		/// </summary>
		private readonly AppManagementServiceImplementation v2Implementation = new AppManagementServiceImplementation();

		#region POST

		/// <summary>
		///     Creates one or more settings to edit default values in Launch Server Engine.  If settings are created at the account level then they
		///     apply to that account, and all courses launched from that account.  Similarly, if they are created at a site level
		///     then they apply to all courses uploaded within that site.  If settings are created at the system level, then
		///     they apply to all courses launched.
		/// </summary>
		/// <param name="configuration"></param>
		/// <param name="entity"></param>
		public void postConfiguration(ExternalConfiguration configuration, SettingsPostSchema entity)
		{
			// The body is checked before its Settings list, so a missing body gets its own
			// message.
			if (entity == null)
			{
				throw new InvalidArgumentException("Body of request is empty.");
			}

			// A null or zero-length Settings list is rejected rather than treated as a request
			// that changes nothing.
			if (entity.Settings == null || entity.Settings.Count < 1)
			{
				throw new InvalidArgumentException("The property \"Settings\" must be an array of settings.");
			}

			// The writer and the settings come from the same configuration, so the system tenant
			// both reads and writes at system level.
			var configurationWriter = new ConfigurationWriter(GetScope(configuration));
			var settings = GetSettings(configuration);
			applyConfigurationChanges(configurationWriter, settings, entity, ConfigurationPermissionLevel);
		}

		#endregion

		#region PUT

		/// <summary>
		///     Overrides the value of a setting at a specific level of organization.
		/// </summary>
		/// <param name="configuration"></param>
		/// <param name="settingId"></param>
		/// <param name="entity">defines a value wrapper.  Example: { "value": "False" }</param>
		public void putConfiguration(ExternalConfiguration configuration, SettingSchema entity, string settingId)
		{
			if (entity == null)
			{
				throw new InvalidArgumentException("Body of request is empty.");
			}

			// An empty string is rejected as well as null, so this call cannot set a value to
			// empty text.
			if (string.IsNullOrEmpty(entity.Value))
			{
				throw new InvalidArgumentException("The property \"Value\" was not specified.");
			}

			var configurationWriter = new ConfigurationWriter(GetScope(configuration));

			// The single setting is wrapped as a collection so it goes through the same write path
			// as a batch.
			configurationWriter.WriteSettings(ConfigurationWriter.SettingAsCollection(settingId, entity.Value));
		}

		#endregion

		#region GET

		/// <summary>
		///     Gets an object describing the value of a setting, and the origin of that value.
		/// </summary>
		/// <param name="configuration"></param>
		/// <param name="settingId"></param>
		/// <returns></returns>
		public SettingSchema getConfiguration(ExternalConfiguration configuration, string settingId)
		{
			var settings = GetSettings(configuration);
			return new SettingSchema
			{
				Value = SettingValueInfo.GetValueIfNotNull(settings.GetSettingById(settingId, false))
			};
		}

		#endregion

		#region DELETE

		/// <summary>
		///     Deletes an override of a configuration setting at a specific level of organization.
		/// </summary>
		/// <param name="configuration"></param>
		/// <param name="settingId"></param>
		public void deleteConfigurationAtThisLevel(ExternalConfiguration configuration, string settingId)
		{
			DeleteSettingAtScopeLevel(GetScope(configuration), settingId, ConfigurationPermissionLevel);
		}

		#endregion

		#region GET with url params

		/// <summary>
		///     Gets an object describing an existing override for a given level of organization.  If an override does not
		///     exist for the setting, then the value of the setting in the parent level is used.
		/// </summary>
		/// <param name="configuration"></param>
		/// <param name="settingId"></param>
		/// <returns></returns>
		public SettingSchema getConfigurationAtThisLevel(ExternalConfiguration configuration, string settingId)
		{
			return GetSettingAtScopeLevel(GetScope(configuration), settingId);
		}

		#endregion

		#region Get All Configuration Settings

		/// <summary>
		///     Gets all configuration settings and their values.
		/// </summary>
		/// <param name="configuration"></param>
		/// <returns></returns>
		public ConfigListSchema getConfiguration(ExternalConfiguration configuration)
		{
			return getConfigurationList(GetSettings(configuration));
		}

		#endregion

		#region private methods
		/// <summary>
		/// The system tenant maps to the system scope and every other tenant to its own scope. The
		/// cast gives both branches of the conditional a common type.
		/// </summary>
		private ConfigurationScope GetScope(ExternalConfiguration configuration)
		{
			return configuration.IsSpecialSystemTenant
				? (ConfigurationScope)new SystemConfigurationScope()
				: new TenantConfigurationScope(configuration);
		}

		/// <summary>
		/// This must agree with GetScope: the system tenant reads the global system settings
		/// instead of its own Settings.
		/// </summary>
		private IGetSetting GetSettings(ExternalConfiguration configuration)
		{
			if (configuration.IsSpecialSystemTenant)
			{
				return ConfigurationManager.GetSystemSettings();
			}

			return configuration.Settings;
		}
		#endregion


		#region v2
		public void postConfigurationUpdateEncryptedSettings(ExternalConfiguration configuration)
		{
			v2Implementation.PostUpdateEncryptedSetting(configuration);
		}


		#endregion
	}
}
