/*
 * Turns v2 API id strings into the integration's configuration, package and registration id
 * objects, and back. Parse first swaps any configured alternate delimiter for the id type's own
 * delimiter. Depending on Mode, the id is then checked for existence, and a missing id surfaces as
 * a not-found or invalid-argument error. Configurations are bound to the request's tenant and, for
 * ordinary tenants, validated and created on first use. Versions and instances travel apart from
 * v2 ids: the overloads and SetVersion/SetInstance merge them in, and IdAsStringForV2Api strips
 * them again.
 */
using System;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using static TorsaNor.ScormContentPlayer.Logic.SystemDataAccess;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.Engine.api.implementation
{
	public static class ExternalIdHelper
	{
		private static IScormEngineManagerImplementation EngineManagerImplementation => ScormEngineManager.Implementation;
		/// <summary>
		/// Create skips the existence check. Resource reports a missing id as NotFoundException and
		/// Other as InvalidArgumentException. Other also lets an empty package id return null.
		/// </summary>
		public enum Mode
		{
			Create,
			Resource,
			Other
		}

		public static ExternalConfiguration ParseExternalConfiguration(String id, String tenant)
		{
			var cfg = Parse(Implementation.GetExternalConfigurationObject(), id);	
		
			if (cfg.IsEngineTenantNameInitialized)
			{
				// The configuration's invariant tenant name is compared with the lowercased
				// request tenant, and a mismatch is an ArgumentException. A configuration without
				// a tenant simply takes the request's tenant.
				if (!cfg.InvariantEngineTenantName.Equals(tenant.ToLowerInvariant()))
				{
					throw new ArgumentException(string.Format("Specified tenant ({0}) does not match configuration tenant ({1})",
						tenant, cfg.EngineTenantName));
				}
			}
			else
			{
				cfg.EngineTenantName = tenant;
			}

			//separate configurations have this backdoor...
			if (!cfg.IsSpecialSystemTenant)
			{
				// Only ordinary tenants are validated and created; special system tenants skip
				// both steps.
				ValidateConfiguration(cfg, false);
				//ensure the tenant gets created if this is the first use...
				Tenants.GetOrCreate(cfg.InvariantEngineTenantName);
			}

			return cfg;
		}

		private static void ValidateConfiguration(ExternalConfiguration cfg, bool mustExist)
		{
			//first ensure that the tenant name is well-formed
			if (!cfg.IsValidTenantName || (mustExist && !cfg.EngineTenantExists))
			{
				// mustExist adds an existence requirement to the name-format check, and both
				// failures read as an invalid tenant name.
				throw new ArgumentException(string.Format("'{0}' is not a valid tenant name", cfg.EngineTenantName));
			}

			//now check that either the tenant exists, or can exist...
			if (!cfg.EngineTenantExistsOrCanExist)
			{
				throw new ForbiddenException(string.Format("'{0}' cannot be created", cfg.EngineTenantName));
			}
		}

		public static ExternalConfiguration GetConfigForTenantName(String tenantName)
		{
			// A null or empty tenant yields null rather than a configuration, while a named tenant
			// must already exist.
			if (String.IsNullOrEmpty(tenantName))
				return null;

			var cfg = Implementation.GetExternalConfigurationObject();
			cfg.EngineTenantName = tenantName;
			ValidateConfiguration(cfg, true);

			return cfg;
		}

		public static ExternalPackageId ParseExternalPackageId(String id, ExternalConfiguration cfg, Mode mode)
		{
			if (String.IsNullOrEmpty(id) && mode == Mode.Other)
				return null;

			// For Create and Resource an empty id is still parsed, and outside Create it is looked
			// up.
			var pkgId = Parse(Implementation.GetExternalPackageIdObject(), id);

			if (mode != Mode.Create)
			{
				bool exists = false;

				try
				{
					exists = Implementation.DoesPackageExist(pkgId, cfg);
				}
				catch (Exception ex)
				{
					// Lookup failures become InvalidArgumentException with the cause attached,
					// separate from the not-found path.
					throw new InvalidArgumentException("Course ID -- unable to look up: " + id, ex);
				}
				if (!exists)
					throwIdNotFound("Course ID", id, mode);
			}

			return pkgId;
		}

		public static ExternalPackageId ParseExternalPackageId(String id, ExternalConfiguration cfg, Mode mode, int version)
		{
			var pkgId = ParseExternalPackageId(id, cfg, mode);

			if (pkgId != null)
			{
				if (!pkgId.IsVersionInitialized)
				{
					pkgId.VersionId = version;
				}
				else
				{
					// The version must come from the parameter alone, so an id that already
					// carries one is refused.
					throw new ArgumentException("Course id must not contain a version.", "id");
				}
			}

			return pkgId;
		}

		public static ExternalRegistrationId ParseExternalRegistrationId(String id, ExternalConfiguration cfg, Mode mode)
		{
			var regId = Parse(Implementation.GetExternalRegistrationIdObject(), id);

			if (mode != Mode.Create)
			{
				bool exists = false;

				try
				{
					exists = Implementation.DoesRegistrationExist(regId, cfg);
				}
				catch (Exception ex)
				{
					throw new InvalidArgumentException("Registration ID -- unable to look up: " + id, ex);
				}

				if (!exists)
					throwIdNotFound("Registration ID", id, mode);
			}

			return regId;
		}

		public static ExternalRegistrationId ParseExternalRegistrationId(String id, ExternalConfiguration cfg, Mode mode, int instanceId)
		{
			var regId = ParseExternalRegistrationId(id, cfg, mode);

			if (regId != null)
			{
				if (!regId.IsInstanceInitialized)
				{
					regId.InstanceId = instanceId;
				}
				else
				{
					// As with package versions, the instance must come from the parameter alone.
					throw new ArgumentException("Registration id must not contain an instance.");
				}
			}
			return regId;
		}

		public static void SetVersion(this ExternalPackageId pkg, ExternalConfiguration cfg, long version)
		{
			SetVersion(pkg, cfg, (int)version);
		}

		public static void SetInstance(ExternalRegistrationId reg, long? instance)
		{
			SetInstance(reg, (int?) instance);
		}

		public static void SetVersion(this ExternalPackageId pkg, ExternalConfiguration cfg, int version)
		{
			if (pkg.IsVersionInitialized)
			{
				if (pkg.VersionId != version)
				{
					var msgfmt = "Course ID version has been set to {0}, which does not match the provided version of {1}." +
					             " Either leave out the version in the Course ID, or ensure it matches the API version parameter.";

					throw new InvalidArgumentException(string.Format(msgfmt, pkg.VersionId, version));
				}
			}
			else
			{
				// A value of -1 asks the engine manager for the package's highest version. If the
				// id already holds version 3, a parameter of 4 throws, while 3 is accepted.
				if (version != -1)
				{
					pkg.VersionId = version;
				}
				else
				{
					pkg.VersionId = EngineManagerImplementation.GetMaxVersionId(pkg, cfg);
				}
			}
		}

		public static void SetInstance(ExternalRegistrationId reg, int? instance)
		{
			// A null instance leaves the id untouched. Otherwise the given instance must match any
			// instance already in the id, and is then written.
			if (! instance.HasValue)
				return;

			if (reg.IsInstanceInitialized)
			{
				if (reg.InstanceId != instance.GetValueOrDefault() || !instance.HasValue)
				{
					var msgfmt = "Registration ID instance has been set to {0}, which does not match the provided instance of {1}." +
						" Either leave out the instance in the Registration ID, or ensure it matches the API instance parameter.";

						throw new InvalidArgumentException(string.Format(msgfmt, reg.InstanceId, instance));
				}
			}
			reg.InstanceId = (int) instance;
		}

		private static void throwIdNotFound(String idName, String id, Mode mode)
		{
			if (mode == Mode.Resource)
				throw new NotFoundException(String.Format("{0} '{1}' does not exist", idName, id));

            throw new InvalidArgumentException(String.Format("{0} '{1}' is invalid", idName, id));
		}

		private static T Parse<T>(T externalId, String id)
		where T : ExternalId
		{
            if (!String.IsNullOrEmpty(id))
            {
                // Every occurrence of the alternate delimiter is replaced before parsing. An empty
                // id leaves the object unparsed.
                var s = ConfigurationManager.GetSystemSettings().ApiAlternateIdDelimiter;
                if (!String.IsNullOrEmpty(s))
                {
                    var eid = (ExternalId)externalId;
                    id = id.Replace(s, eid.NAME_VALUE_DELIMITER.ToString());
                }

                externalId.ParseFromString(id, false, false);
            }

			return externalId;
		}

		public static String IdAsStringForV2Api(this ExternalRegistrationId regId)
		{
			if (regId == null)
				return null;

			// An instanced id is swapped for CreateInstancelessCopy before persisting, since v2
			// passes the instance separately.
			if (regId.IsInstanceInitialized)
				regId = regId.CreateInstancelessCopy();

			return regId.PersistToString(false);			
		}

		public static String IdAsStringForV2Api(this ExternalPackageId pkgId)
		{
			if (pkgId == null)
				return null;

			// Likewise, a versioned id is swapped for CreateVersionlessCopy before persisting.
			if (pkgId.IsVersionInitialized)
				pkgId = pkgId.CreateVersionlessCopy();

			return pkgId.PersistToString(false);
		}
	}
}
