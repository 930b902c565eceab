/*
 * Holds the optional context of a statement: registration, language, instructor, team, context
 * activities, revision, platform and a referenced statement, plus extensions inherited from
 * Extensible. The Registration setter normalises its input, and Equals and GetHashCode rely on
 * that by reading the backing field. Validate runs the base checks, then the registration and
 * language formats, then validates each nested member that implements IValidatable.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// A context for the TinCan Statement
    /// </summary>
    public class Context : Extensible, IValidatable {
        private string registration;

        [Newtonsoft.Json.JsonConverter(typeof(JsonStrictConverter))]
        public string Registration {
            get { return registration; }
            // Lowercases invariantly so that registrations differing only in case compare equal;
            // for example "A1B2" is stored as "a1b2". Null and empty input are both stored as
            // null, so an empty registration cannot be told apart from a missing one.
            set {
                if (!string.IsNullOrEmpty(value))
                    registration = value.ToLowerInvariant();
                else
                    registration = null;
            }
        }
        public string Language { get; set; }
        public Actor Instructor { get; set; }
        public Actor Team { get; set; }
        public ContextActivities ContextActivities { get; set; }
        [Newtonsoft.Json.JsonConverter(typeof(JsonStrictConverter))]
        public string Revision { get; set; }
        [Newtonsoft.Json.JsonConverter(typeof(JsonStrictConverter))]
        public string Platform { get; set; }
        public SubStatementOrRef Statement { get; set; }

        public Context() { }

        /// <summary>
        /// Copies by reference assignment, so the new context holds the same Instructor, Team,
        /// ContextActivities and Statement objects, and its extensions are not set. Registration
        /// passes through its setter again, which leaves an already lowercased value unchanged.
        /// </summary>
        public Context Clone() {
            return new Context() {
                Registration = Registration,
                Instructor = Instructor,
                Team = Team,
                ContextActivities = ContextActivities,
                Revision = Revision,
                Platform = Platform,
                Statement = Statement,
                Language = Language
            };
        }

        public override bool Equals(object obj) {
            Context o = obj as Context;
            if (o == null)
                return false;

            return
                object.Equals(o.registration, registration) &&
                object.Equals(o.Instructor, Instructor) &&
                object.Equals(o.Team, Team) &&
                object.Equals(o.ContextActivities, ContextActivities) &&
                object.Equals(o.Revision, Revision) &&
                object.Equals(o.Platform, Platform) &&
                object.Equals(o.Statement, Statement) &&
                object.Equals(o.extensions, extensions) &&
                object.Equals(o.Language, Language);
        }

        public override int GetHashCode() {
            return CommonFunctions.GenerateHashCode(new object[] {
                registration, 
                Instructor,
                Team,
                ContextActivities,
                Revision,
                Platform,
                Statement,
                Language,
                extensions
            });
        }

        public override void Validate() {
            base.Validate();
            if (!string.IsNullOrEmpty(Registration) &&
                !ValidationHelper.IsValidUUID(Registration))
                throw new Util.Exceptions.ValidationException("'" + Registration + "' is not a valid UUID.");

            if (Language != null) {
                // Any tag whose lowercase form starts with "und" is rejected, for example "UND" or
                // "und-Latn", before the RFC 5646 check runs.
                if (Language == string.Empty || Language.ToLowerInvariant().StartsWith("und"))
                    throw new Util.Exceptions.ValidationException("language must not be an empty string or set to 'undefined'.");
                if (!ValidationHelper.IsRfc5646Conformant(Language))
                    throw new Util.Exceptions.ValidationException("'" + Language + "' is not a valid language tag.");
            }
            // Registration, Revision and Platform are strings, so the IValidatable test skips
            // them; the registration was already checked above.
            object[] objs = { Registration, Instructor, Team, ContextActivities, Revision, Platform, Statement };
            foreach (object o in objs) {
                if (o != null && o is IValidatable)
                    ((IValidatable)o).Validate();
            }
        }
    }
}
