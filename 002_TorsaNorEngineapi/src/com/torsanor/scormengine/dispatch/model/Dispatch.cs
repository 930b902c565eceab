/*
 * Converts dispatch data between the API's schema objects and this model, and reports whether a
 * dispatch has expired. Each schema constructor copies the fields its schema carries and parses
 * the course id in create mode, validating it at once. An empty or "none" date string is stored as
 * the Constants.NullDateTime sentinel, which means "no date". The DispatchSchema property maps the
 * model back to the API shape and writes the sentinel back out as "none", so the values
 * round-trip.
 */
using System;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using static TorsaNor.ScormContentPlayer.Logic.Dispatch.DispatchValidationHelper;
using static TorsaNor.Engine.api.implementation.ExternalIdHelper;
using static TorsaNor.Engine.api.util.SwaggerDateHelper;
using static TorsaNor.ScormContentPlayer.Util.ParserUtil;

using DispatchIdSchema = TorsaNor.Engine.api.model.DispatchIdSchema;
using DispatchSchema = TorsaNor.Engine.api.model.DispatchSchema;
using Mode = TorsaNor.Engine.api.implementation.ExternalIdHelper.Mode;
namespace com.torsanor.scormengine.dispatch.model {
    public class Dispatch {
        public string DatabaseId { get; set; }
        public string ApiId { get; set; }
        public string DestinationId { get; set; }
        public ExternalPackageId CourseId { get; set; }
        public int DispatchVersion { get; set; }
        public string LaunchSecret { get; set; }
        public bool? Enabled { get; set; }
        public bool? AllowNewRegistrations { get; set; }
        public bool? Instanced { get; set; }
        public int RegistrationCount { get; set; }
        public int? RegistrationCap { get; set; }

        public DateTime ResetCountDt { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public ExternalConfiguration ExternalConfig { get; set; }

        public Dispatch() { }

        /// <summary>
        /// Passes the wrapper's Id along as the apiId, so both wrapper constructors share one
        /// mapping path.
        /// </summary>
        public Dispatch(DispatchIdSchema entity, ExternalConfiguration configuration) : this(entity.Data, entity.Id, configuration) { }

        public Dispatch(DispatchSchema entity, string apiId, ExternalConfiguration configuration) {
            DestinationId = entity.DestinationId;
            CourseId = ParseExternalPackageId(entity.CourseId, configuration, Mode.Create);
            ValidateExternalPackageId(CourseId);
            AllowNewRegistrations = entity.AllowNewRegistrations;
            Instanced = entity.Instanced;
            RegistrationCap = entity.RegistrationCap;

           
            var expirationDate = entity.ExpirationDate;
            // The "none" match here is exact and case-sensitive; the Create and Update
            // constructors lower-case the value before comparing.
            if (string.IsNullOrEmpty(expirationDate) || expirationDate == "none")
            {
                ExpirationDate = Constants.NullDateTime;
            }
            else
            {
                ExpirationDate = GetDateTimeFromIsoTimeString(expirationDate);
            }

            var resetCountDt = entity.RegistrationResetDate;
            if (string.IsNullOrEmpty(resetCountDt) || resetCountDt == "none")
            {
                ResetCountDt = Constants.NullDateTime;
            }
            else
            {
                ResetCountDt = GetDateTimeFromIsoTimeString(resetCountDt);
            }
            // Enabled is taken from the schema as given.
            Enabled = entity.Enabled;
            // The external configuration is parsed in the context of the tenant named by the
            // supplied configuration.
            ExternalConfig = ParseExternalConfiguration(entity.ExternalConfig, configuration.EngineTenant.Name);
            ApiId = apiId;
        }



        /**
         * Create Schema
         * Doesnt' have to worry about more then one date format so not converter needed 
         */
        public Dispatch(CreateDispatchIdSchema entity, ExternalConfiguration configuration) : this(entity.Data, entity.Id, configuration) { }

        /// <summary>
        /// The .Value reads require AllowNewRegistrations, Instanced, RegistrationCap and Enabled
        /// to be present. ResetCountDt and ExternalConfig are left at their defaults here.
        /// </summary>
        public Dispatch(CreateDispatchSchema entity, string apiId, ExternalConfiguration configuration)
        {
            DestinationId = entity.DestinationId;
            CourseId = ParseExternalPackageId(entity.CourseId, configuration, Mode.Create);
            ValidateExternalPackageId(CourseId);
            AllowNewRegistrations = entity.AllowNewRegistrations.Value;
            Instanced = entity.Instanced.Value;
            RegistrationCap = entity.RegistrationCap.Value;
            Enabled = entity.Enabled.Value;
            // The typed expiration date is first formatted to an ISO string, so it can share the
            // "none" and parse logic with the plain-string schema.
            var expirationDate = GetIsoDateTime(entity.ExpirationDate);
            if (string.IsNullOrEmpty(expirationDate) || expirationDate.ToLowerInvariant().Equals("none"))
            {
                ExpirationDate = Constants.NullDateTime;
            }
            else
            {
                ExpirationDate = GetDateTimeFromIsoTimeString(expirationDate);
            }
            ApiId = apiId;
        }

        /**
        * Update Schema
        */
        public Dispatch(UpdateDispatchSchema entity, string apiId, ExternalConfiguration configuration)
        {
            // Only fields the request supplied are copied. The rest stay null, so a null marks a
            // value this update leaves unchanged. DestinationId and CourseId are not set by this
            // constructor.
            if (entity.AllowNewRegistrations != null)
            {
                AllowNewRegistrations = entity.AllowNewRegistrations.Value;
            }

            if (entity.Instanced != null)
            {
                Instanced = entity.Instanced.Value;
            }
            if (entity.RegistrationCap != null)
            {
                RegistrationCap = entity.RegistrationCap.Value;
            }
            if (entity.Enabled != null)
            {
                Enabled = entity.Enabled.Value;
            }
            if (entity.ExpirationDate != null)
            {
                var expirationDate = GetIsoDateTime(entity.ExpirationDate.Value);
                if (string.IsNullOrEmpty(expirationDate) || expirationDate.ToLowerInvariant().Equals("none"))
                {
                    ExpirationDate = Constants.NullDateTime;
                }
                else
                {
                    ExpirationDate = GetDateTimeFromIsoTimeString(expirationDate);
                }
            }
            ApiId = apiId;
        }
        /// <summary>
        /// The sentinel means "never expires" and gives false. Otherwise the dispatch counts as
        /// expired from the expiration instant onward, compared against UtcNow. For example, an
        /// expiration at 12:00:00 UTC checked at exactly 12:00:00 UTC returns true.
        /// </summary>
        public bool IsExpired()
        {

            if (null != ExpirationDate &&
                ExpirationDate == Constants.NullDateTime)
            {
                return false;
            }

            var now = DateTime.UtcNow;

            return now.CompareTo(ExpirationDate.Value) >= 0;

        }

        /// <summary>
        /// Each .Value read requires the nullable flags and the cap to be set, as the full and
        /// Create constructors do. A dispatch built from an UpdateDispatchSchema that omitted any
        /// of them would throw here. Dates are converted from UTC to the API date type before ISO
        /// formatting.
        /// </summary>
        public DispatchSchema DispatchSchema => new DispatchSchema
        {
            DestinationId = DestinationId,
            CourseId = ((ExternalId)CourseId).PersistToString(false),
            AllowNewRegistrations = AllowNewRegistrations.Value,
            Instanced = Instanced.Value,
            RegistrationCap = RegistrationCap.Value,
            ExpirationDate = !ExpirationDate.Equals(Constants.NullDateTime) ?
                    GetIsoDateTime(GetApiDateTimeFromUtc(ExpirationDate.Value)) :
                    "none",
            ExternalConfig = ((ExternalId)ExternalConfig).PersistToString(false),
            Enabled = Enabled.Value,
            RegistrationCount = RegistrationCount,
            RegistrationResetDate = !ResetCountDt.Equals(Constants.NullDateTime) ?
                    GetIsoDateTime(GetApiDateTimeFromUtc(ResetCountDt)) :
                    "none"
        };
    }
}
