/*
 * Holds a dispatch destination: its IDs, a required name, and LTI 1.3 platform settings kept as a
 * JSON string in AdditionalInfo. The constructors merge incoming API data into a loaded persisted
 * configuration and serialize it back into AdditionalInfo. The static helpers and the
 * DestinationSchema property go the other way, deserializing that JSON and mapping its fields to
 * the API schema.
 */
using System;
using api = TorsaNor.Engine.api;
using Logic = TorsaNor.ScormContentPlayer.Logic;
using DataHelp = TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using Util = TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace com.torsanor.scormengine.dispatch.model {
    public class Destination
	{
		public string DatabaseId { get; set; }
		public string ApiId { get; set; }

		private string _name;

		public string Name {
			get { return _name; }
			// A null, empty or whitespace name throws ValidationException, so a Name can only be
			// null if the setter is never called.
			set {
				if (string.IsNullOrWhiteSpace(value)) {
					throw new Util.Exceptions.ValidationException("Destination name cannot be empty.");
				}
				_name = value;
			}
		}

        public String AdditionalInfo { get; set; }

        /// <summary>
        /// Converts the stored JSON into the API schema and returns null when all six fields are
        /// null or empty, so an untouched configuration shows up as no LTI data.
        /// </summary>
        public static TorsaNor.Engine.api.v2.Models.Lti13PlatformConfigurationSchema GetPlatformApiConfigFromString(string serializedJson) {
            Lti13DestinationPersistedConfiguration loadedConfig = GetPlatformStoredConfigFromString(serializedJson);
            TorsaNor.Engine.api.v2.Models.Lti13PlatformConfigurationSchema schema = PersistedSchemaToApiSchema(loadedConfig);
            if (!(string.IsNullOrEmpty(schema.AccessTokenUrl) && string.IsNullOrEmpty(schema.ClientId) && string.IsNullOrEmpty(schema.DeploymentId) && string.IsNullOrEmpty(schema.JsonWebKeySetUrl)
                && string.IsNullOrEmpty(schema.OidcAuthorizationEndpoint) && string.IsNullOrEmpty(schema.PlatformIssuerIdentifier)))
            {
                return schema;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Maps the persisted field names to the API names one to one, e.g. PlatformIssuer becomes
        /// PlatformIssuerIdentifier.
        /// </summary>
        public static Lti13PlatformConfigurationSchema PersistedSchemaToApiSchema(Lti13DestinationPersistedConfiguration loadedConfig) {
            return new TorsaNor.Engine.api.v2.Models.Lti13PlatformConfigurationSchema {
                ClientId = loadedConfig.ClientId,
                PlatformIssuerIdentifier = loadedConfig.PlatformIssuer,
                JsonWebKeySetUrl = loadedConfig.PlatformJsonWebKeySetUrl,
                OidcAuthorizationEndpoint = loadedConfig.PlatformOpenIdConnectAuthorizationUrl,
                DeploymentId = loadedConfig.DeploymentId,
                AccessTokenUrl = loadedConfig.PlatformAccessTokenUrl
            };
        }

        public static Lti13DestinationPersistedConfiguration GetPlatformStoredConfigFromString(string serializedJson) {
            return (Lti13DestinationPersistedConfiguration) JsonConverterHelper.DefaultInstance.DeserializeJSON(serializedJson, typeof(Lti13DestinationPersistedConfiguration));
        }

        /// <summary>
        /// Builds a new schema on each read; Lti13Data stays null when AdditionalInfo is null or
        /// holds no non-empty field.
        /// </summary>
        public TorsaNor.Engine.api.v2.Models.DestinationSchema DestinationSchema {
            get {
                var destinationSchema = new TorsaNor.Engine.api.v2.Models.DestinationSchema();
                destinationSchema.Name = Name;
                if (AdditionalInfo != null) {
                    destinationSchema.Lti13Data = GetPlatformApiConfigFromString(AdditionalInfo);
                }
                return destinationSchema;
            }
        }

		public Destination() { }

		/// <summary>
		/// Unwraps the ID schema into its data and its ID.
		/// </summary>
		public Destination(DestinationIdSchema entity, Lti13DestinationPersistedConfiguration loadedConfig, bool partialPut) 
            : this(entity.Data, entity.Id, loadedConfig, partialPut) { }

		/// <summary>
		/// Defaults partialPut to true, so a missing name leaves Name unset.
		/// </summary>
		public Destination(DestinationSchema entity, string apiId, Lti13DestinationPersistedConfiguration loadedConfig) : 
            this(entity, apiId, loadedConfig, true) { }

        public Destination(DestinationSchema entity, string apiId, Lti13DestinationPersistedConfiguration loadedConfig, bool partialPut) {
			ApiId = apiId;
            // Why do this instead of just passing in entity.Name?
            // Because this is the user-facing API and there are tons of callers out there already and we don't want
            // to require a non-empty name for existing/legacy reasons. V2, we can enforce the required name field.
            if (!partialPut || entity.Name != null) {
			    // A full put always assigns the name and so throws on a blank one; a partial put
			    // with a null name keeps Name null, while an empty name still reaches the setter
			    // and throws.
			    Name = entity.Name;
            }

            // AdditionalInfo is only written when a loaded config is supplied; otherwise it stays
            // null.
            if (loadedConfig != null) {
                // Each field overwrites the loaded value only when it is non-empty, so a field
                // cannot be cleared this way; e.g. ClientId "" with a stored "abc" keeps "abc".
                if (entity.Lti13Data != null) {
                    // If received Lti data is not null, react to individual fields being null
                    Lti13PlatformConfigurationSchema newLti13Data = entity.Lti13Data;
                    // Even if the entire Lti13Data blob is provided, one of the fields may still be null
                    if (!String.IsNullOrEmpty(newLti13Data.ClientId)) {
                        loadedConfig.ClientId = newLti13Data.ClientId;
                    }
                    if (!String.IsNullOrEmpty(newLti13Data.PlatformIssuerIdentifier)) {
                        loadedConfig.PlatformIssuer = newLti13Data.PlatformIssuerIdentifier;
                    }
                    if (!String.IsNullOrEmpty(newLti13Data.JsonWebKeySetUrl)) {
                        loadedConfig.PlatformJsonWebKeySetUrl = newLti13Data.JsonWebKeySetUrl;
                    }
                    if (!String.IsNullOrEmpty(newLti13Data.OidcAuthorizationEndpoint)) {
                        loadedConfig.PlatformOpenIdConnectAuthorizationUrl = newLti13Data.OidcAuthorizationEndpoint;
                    }
                    if (!String.IsNullOrEmpty(newLti13Data.DeploymentId)) {
                        loadedConfig.DeploymentId = newLti13Data.DeploymentId;
                    }
                    if (!String.IsNullOrEmpty(newLti13Data.AccessTokenUrl)) {
                        loadedConfig.PlatformAccessTokenUrl = newLti13Data.AccessTokenUrl;
                    }
                }
                // The merged config is serialized back with its untouched fields too, so the
                // stored JSON holds the full configuration.
                AdditionalInfo = JsonConverterHelper.DefaultInstance.SerializeToJSON(loadedConfig);
            }
        }
    }
}
