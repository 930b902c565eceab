/*
 * Static helpers for package property presets. Listing and single lookups go through
 * Retrieve.Implementation, and creation and deletion go through Persist.Implementation. The
 * default preset is built in memory from PackageProperties for a learning standard and is never
 * stored by this class.
 */
using System;
using System.Collections;
using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic
{
	public class PackagePropertyPresetUtils
	{
		public static PackagePropertiesPreset[] GetPackagePropertyPresets(ExternalConfiguration externalConfig)
		{
			ArrayList packagePresets = Retrieve.Implementation.GetAllPackagePropertyPresets(externalConfig);
			// ToArray(Type) copies the ArrayList into a typed array and throws
			// InvalidCastException if any element is not a PackagePropertiesPreset; an empty list
			// gives an empty array.
			return packagePresets.ToArray(typeof(PackagePropertiesPreset)) as PackagePropertiesPreset[];
		}
		
		public static PackagePropertiesPreset GetPackagePropertyPreset(string presetId, ExternalConfiguration externalConfig)
		{
			PackagePropertiesPreset packPreset = Retrieve.Implementation.GetPackagePropertyPreset(presetId, externalConfig);
			return packPreset;
		}

		public static void CreatePackagePropertyPreset(PackageProperties props, string title, string updateBy, ExternalConfiguration externalConfig)
		{
			PackagePropertiesPreset preset = new PackagePropertiesPreset();
			// Presets created through this method always carry the owner "user", which sets them
			// apart from the in-memory default built below.
			preset.Owner = "user";
			preset.Title = title;
			preset.Props = props;
			Persist.Implementation.CreatePackagePropertyPreset(preset, updateBy, externalConfig);
		}

		public static void DeletePackagePropertyPreset(string presetId, ExternalConfiguration externalConfig)
		{
			Persist.Implementation.DeletePackagePropertyPreset(presetId, externalConfig);
		}

		public static PackagePropertiesPreset GetDefaultPackagePropertyPreset(LearningStandard learningStandard, bool isSingleSco, ExternalConfiguration externalConfig)
		{
			PackageProperties props = new PackageProperties(learningStandard, isSingleSco, externalConfig);
			// The default preset has owner "System", a fixed title and an empty Id, and it is
			// built fresh from the learning standard and single-SCO flag on every call.
			return new PackagePropertiesPreset
			{
				Owner = "System",
				Title = "Default Settings",
				Props = props,
				Id = String.Empty
			};
		}
	}
}
