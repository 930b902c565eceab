/*
 * Describes one database column for schema work: its name, type definition, nullability, default
 * value and auto-increment settings. Each Set method runs the matching property setter, with its
 * checks, and returns the same instance so calls can be chained. Setters throw only on a missing
 * name, type or sequence name; other problems are logged or left for ValidateSelfAndChildren,
 * which reports them to a validation context. Equals and GetHashCode compare names without case
 * and decimal defaults in a normalized form, and FromString builds a column from
 * "name:option=value;..." text.
 */
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema
{
    public class ColumnInfo : ISchemaObject
    {
        public const string NowDefault = "now";
        public const string UserDefault = "user";

        /// <summary>
        /// Used only to warn when a default does not fit the column type.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ColumnInfo));

        private string name;
        private TypeDefinition typeDef;

        private string defaultValue;
        private string defaultConstraint;

        /// <summary>
        /// sequenceName is cleared whenever AutoIncrement is set to false.
        /// </summary>
        private bool autoIncrement;
        private string sequenceName;

        /// <summary>
        /// Shorthand for a non-nullable column with no default and no auto-increment.
        /// </summary>
        public ColumnInfo(string name, TypeDefinition typeDef)
            : this(name, typeDef, false, null, false)
        {
        }

        /// <summary>
        /// TypeDefinition is set before DefaultValue because the DefaultValue setter checks the
        /// default against the type; a null or empty name, or a null type, throws here.
        /// </summary>
        public ColumnInfo(string name, TypeDefinition typeDef, bool nullable, string defaultValue, bool autoIncrement)
        {
            Name = name;
            TypeDefinition = typeDef;
            Nullable = nullable;
            DefaultValue = defaultValue;
            AutoIncrement = autoIncrement;
        }

        public ColumnInfo(string name, SPParamType type)
            : this(name, new TypeDefinition(type), false, null, false) { }

        public ColumnInfo(string name, SPParamType type, int length)
            : this(name, new TypeDefinition(type, length), false, null, false) { }

        /// <summary>
        /// Decimal column built from precision and scale, otherwise with the same settings as the
        /// two-argument constructor.
        /// </summary>
        public ColumnInfo(string name, int precision, int scale)
            : this(name, new TypeDefinition(precision, scale)) { }

        // Copy constructor
        public ColumnInfo(ColumnInfo other)
        {
            Name = other.Name;
            Nullable = other.Nullable;
            // From here on fields are copied directly rather than through the setters, so an
            // unsuitable default is not logged again and a sequence name is kept whatever
            // AutoIncrement is.
            typeDef = other.typeDef;
            defaultValue = other.defaultValue;
            defaultConstraint = other.defaultConstraint;
            autoIncrement = other.autoIncrement;
            sequenceName = other.sequenceName;
            AddColumnDefault = other.AddColumnDefault;
        }


        public string Name
        {
            get { return name; }
            set
            {
                // An empty name throws ArgumentNullException too, not only null.
                if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
                name = value;
            }
        }

        public ColumnInfo SetName(string value)
        {
            Name = value;
            return this;
        }


        public bool Nullable { get; set; }

        public ColumnInfo SetNullable(bool value)
        {
            Nullable = value;
            return this;
        }


        public TypeDefinition TypeDefinition
        {
            get { return typeDef; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                typeDef = value;
            }
        }

        public SPParamType ParamType
        {
            get { return TypeDefinition.ParamType; }
        }

        public ColumnInfo SetType(TypeDefinition type)
        {
            TypeDefinition = type;
            return this;
        }

        public ColumnInfo SetType(SPParamType type)
        {
            return SetType(new TypeDefinition(type));
        }

        public ColumnInfo SetType(SPParamType type, int length)
        {
            return SetType(new TypeDefinition(type, length));
        }

        public ColumnInfo SetDecimalType(int precision, int scale)
        {
            return SetType(new TypeDefinition(precision, scale));
        }


        public string DefaultValue
        {
            get { return defaultValue; }
            set
            {
                // An unsuitable default is only logged and still stored; null means no default and
                // skips the check.
                if (value != null && !TypeDefinition.IsValidDefault(value))
                {
                    Logger.WarningFormat("Got invalid default value ({0}) for column {1} of type {2}", value, Name, TypeDefinition);
                }
                defaultValue = value;
            }
        }

        /// <summary>
        /// Only null means no default; an empty string counts as one.
        /// </summary>
        public bool HasDefault
        {
            get { return !(defaultValue == null); }
        }

        public object DefaultValueAsObject
        {
            // Conversion is left to the type definition, which receives null when there is no
            // default.
            get { return TypeDefinition.ConvertDefaultStringToObject(DefaultValue); }
        }

        public ColumnInfo SetDefaultValue(string defaultValue)
        {
            DefaultValue = defaultValue;
            return this;
        }

        // this is for comparing an existing db column default to a schema added column default.  since some
        // column types can have multiple verions of a default that are the same (but different to a string comparison)
        // we need to normalize those defaults to some canonical form before comparing them.
        private string NormalizedDefault
        {
            get
            {
                // Only decimal defaults containing '.' are touched, so the zeros of a whole number
                // such as "100" are left alone.
                if (TypeDefinition.ParamType == SPParamType.DECIMAL && DefaultValue != null && DefaultValue.Contains("."))
                {
                    // Example: "1.500" becomes "1.5"; "2.000" becomes "2." and then "2".
                    string defVal = DefaultValue.TrimEnd('0');
                    return defVal.TrimEnd('.');
                }

                // nothing to normalize, just return the original default value
                return DefaultValue;
            }
        }
        /// <summary>
        /// Both the normalized defaults and the type definitions must match; other must not be
        /// null.
        /// </summary>
        public bool DefaultValuesAreEquivalent(ColumnInfo other)
        {
            return (NormalizedDefault == other.NormalizedDefault && TypeDefinition.Equals(other.TypeDefinition));
        }


        /// <summary>
        /// Stored without checks and left out of Equals, GetHashCode and ToString.
        /// </summary>
        public string DefaultConstraint
        {
            get { return defaultConstraint; }
            set { defaultConstraint = value; }
        }

        public ColumnInfo SetDefaultConstraint(string constraint)
        {
            DefaultConstraint = constraint;
            return this;
        }

        /// <summary>
        /// Any object, never checked against the type; it appears in ToString but not in Equals or
        /// GetHashCode, and FromString stores it as a string.
        /// </summary>
        public object AddColumnDefault { get; set; }

        public ColumnInfo SetAddColumnDefault(object value)
        {
            AddColumnDefault = value;
            return this;
        }

        public bool AutoIncrement
        {
            get { return autoIncrement; }
            set
            {
                // Switching auto-increment off drops the sequence name, so a name set before that
                // is lost; switching it on leaves the name as it is.
                if (!value) sequenceName = null;
                autoIncrement = value;
            }
        }

        public ColumnInfo SetAutoIncrement(bool value)
        {
            AutoIncrement = value;
            return this;
        }

        public string SequenceName
        {
            get { return sequenceName; }
            set
            {
                // The sequence name cannot be cleared here; setting AutoIncrement to false is the
                // way to reset it.
                if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
                sequenceName = value;
            }
        }

        public ColumnInfo SetSequenceName(string sequenceName)
        {
            SequenceName = sequenceName;
            return this;
        }


        /// <summary>
        /// Problems are added to the validation context instead of being thrown, so every check
        /// runs and several errors can be reported at once.
        /// </summary>
        public void ValidateSelfAndChildren(SchemaValidationContext validation)
        {
            // Any character other than a letter, digit or underscore fails: "user_id" passes,
            // "user-id" does not.
            if (Regex.IsMatch(Name, @"[^\w]")) validation.AddError("Names must consist of word characters only");
            if (Name.Length > 30) validation.AddError("Column name cannot consist of more than 30 characters");
            validation.Validate(TypeDefinition);
            if (AutoIncrement && !TypeDefinition.CanAutoIncrement)
                validation.AddError("AutoIncrement", "Column type cannot be auto-incremented.");

            if (DefaultValue != null && !TypeDefinition.IsValidDefault(DefaultValue))
                validation.AddError("DefaultValue", "Invalid default (" + DefaultValue + ") for type: " + TypeDefinition);

            // This arises when SequenceName is set while AutoIncrement is false, because the
            // SequenceName setter does not look at AutoIncrement.
            if (!AutoIncrement && SequenceName != null) validation.AddError("SequenceName", "Sequence name given for non-auto-incrementing column");
        }


        /// <summary>
        /// Names match without regard to case; DefaultConstraint, AddColumnDefault and SequenceName
        /// are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ColumnInfo;
            if (other == null) return false;

            return
                string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) &&
                TypeDefinition.Equals(other.TypeDefinition) &&
                Nullable == other.Nullable &&
                DefaultValuesAreEquivalent(other) &&
                AutoIncrement == other.AutoIncrement;
        }

        /// <summary>
        /// NormalizedDefault is hashed rather than DefaultValue, so decimal defaults "1.50" and
        /// "1.5" give the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return
                CommonFunctions.GenerateHashCode(new object[]
                                                     {
                                                         Name, TypeDefinition, Nullable, AutoIncrement,
                                                         NormalizedDefault
                                                     });
        }

        /// <summary>
        /// Produces "name:type" followed by ";key=value" parts; nullable and auto_increment are
        /// written only when true, and DefaultConstraint and SequenceName are never written.
        /// </summary>
        public override string ToString()
        {
            var str = new StringBuilder(Name);
            str.Append(":").Append(TypeDefinition);
            if (DefaultValue != null) str.Append(";default=").Append(DefaultValue);
            if (AddColumnDefault != null) str.Append(";addColumnDefault=").Append(AddColumnDefault);
            if (Nullable) str.Append(";nullable=").Append(Nullable.ToString().ToLowerInvariant());
            if (AutoIncrement) str.Append(";auto_increment=").Append(AutoIncrement.ToString().ToLowerInvariant());
            return str.ToString();
        }


        /// <summary>
        /// Parses "name:option=value;option=value"; the type option is required, and precision,
        /// scale, length, default, addColumnDefault, nullable and auto_increment are optional.
        /// </summary>
        public static ColumnInfo FromString(string serialized)
        {
            if (string.IsNullOrEmpty(serialized)) throw new ArgumentNullException("serialized");

            // Exactly one ':' is allowed, so a name or value containing ':' is rejected.
            string[] pair = serialized.Split(':');
            if (pair.Length != 2) throw new ArgumentException("expected name:definition pair");
            var name = pair[0].Trim();

            // Empty segments are skipped, so a trailing ';' or ";;" is accepted.
            string[] optionArr = pair[1].Trim().Split(';');
            IDictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var option in optionArr)
            {
                if (string.IsNullOrWhiteSpace(option)) continue;
                // A value containing '=' is rejected, since the option would split into more than
                // two parts.
                var optionPair = option.Split('=');
                if (optionPair.Length != 2) throw new ArgumentException("expected options in option=value format");
                // Option names are lowercased and the dictionary also ignores case, so "Type" and
                // "type" are the same key and a second one fails below.
                var optionName = optionPair[0].Trim().ToLowerInvariant();
                var optionValue = optionPair[1].Trim();

                if (options.ContainsKey(optionName)) throw new ArgumentException("got " + optionName + " option more than once");

                options.Add(optionName, optionValue);
            }

            // GetColumnType removes the type keys it reads, leaving only the column options for
            // the steps below.
            var columnInfo = new ColumnInfo(name, GetColumnType(options));

            if (options.ContainsKey("default"))
            {
                // Set after the type is known, so the default is checked against the parsed type;
                // a mismatch is only logged.
                columnInfo.DefaultValue = options["default"];
                options.Remove("default");
            }
            // The key was stored lowercased, but the case-insensitive dictionary still finds it
            // under this mixed-case name.
            if (options.ContainsKey("addColumnDefault"))
            {
                columnInfo.AddColumnDefault = options["addColumnDefault"];
                options.Remove("addColumnDefault");
            }
            if (options.ContainsKey("nullable"))
            {
                columnInfo.Nullable = CommonFunctions.ConvertStringToBoolean(options["nullable"]);
                options.Remove("nullable");
            }
            if (options.ContainsKey("auto_increment"))
            {
                columnInfo.AutoIncrement = CommonFunctions.ConvertStringToBoolean(options["auto_increment"]);
                options.Remove("auto_increment");
            }

            // Each handled option is removed above, so anything left is unknown and the whole
            // string is rejected.
            if (options.Count > 0) throw new ArgumentException("unexpected options: " + new NoRedactionToStringWrapper(options));

            return columnInfo;
        }

        /// <summary>
        /// Changes the caller's dictionary: each consumed key is removed so FromString can detect
        /// leftovers.
        /// </summary>
        private static TypeDefinition GetColumnType(IDictionary<string, string> options)
        {
            if (options == null) throw new ArgumentNullException("options");
            if (!options.ContainsKey("type")) throw new ArgumentException("found no type option");

            var typeDef = new TypeDefinition();
            typeDef.ParamType = SPParamTypeHelper.FromString(options["type"]);
            // A type name not known to SPParamTypeHelper keeps its raw text in ActualType.
            if (typeDef.ParamType == SPParamType.UNKNOWN) typeDef.ActualType = options["type"];
            options.Remove("type");

            if (options.ContainsKey("precision"))
            {
                // int.Parse throws FormatException for non-numeric text; no range is checked here.
                typeDef.Precision = new NullableInteger(int.Parse(options["precision"]));
                options.Remove("precision");
            }

            if (options.ContainsKey("scale"))
            {
                typeDef.Scale = new NullableInteger(int.Parse(options["scale"]));
                options.Remove("scale");
            }

            if (options.ContainsKey("length"))
            {
                typeDef.Length = new NullableInteger(int.Parse(options["length"]));
                options.Remove("length");
            }

            return typeDef;
        }
    }
}
