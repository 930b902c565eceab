using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema {
    /// <summary>
    /// Serves as a specification for a type. This class serves two functions. For standard types, we use the
    /// type name to inform the available parameters to that type. 
    /// For Unknown/custom types, we simply don't include a Standard type, but rather supply the name of the custom type
    /// For example, when defining the DateTime column type in a database, we would set the StandardType to DateTime,
    /// and would not ask for length, precision, or scale. For the SMALLMONEY column type (in MSSQL), for example, we don't
    /// know the exact type. So we set standard type to Unknown, and then we specify the Actual Type to "SMALLMONEY".
    /// </summary>
    public class TypeDefinition : ISchemaObject {
        /// <summary>
        /// Basic constructor
        /// </summary>
        public TypeDefinition() : this(SPParamType.INVALID) {
        }

        /// <summary>
        /// Given the standard type (DateTime, Int, etc) sets up the field
        /// </summary>
        public TypeDefinition(SPParamType standardType) {
            // Length, Precision, Scale and ActualType stay null unless a more specific constructor
            // sets them. Validation treats null as "not given".
            ParamType = standardType;
        }

        /// <summary>
        /// Given a type that has a length property (Generally a string type),
        /// sets up the data field
        /// </summary>
        public TypeDefinition(SPParamType lengthType, int length) : this(lengthType) {
            Length = new NullableInteger(length);
        }

        /// <summary>
        /// Ceates a type with the given precision and scale (usually only applicable to Decimal numbers)
        /// </summary>
        public TypeDefinition(int precision, int scale) : this(SPParamType.DECIMAL) {
            // A precision/scale pair always means DECIMAL. Neither value is range-checked here,
            // only during validation.
            Precision = new NullableInteger(precision);
            Scale = new NullableInteger(scale);
        }

        /// <summary>
        /// Creates a new definition for a custom/unknown type
        /// </summary>
        public TypeDefinition(string actualType) : this(SPParamType.UNKNOWN) {
            ActualType = actualType;
        }

        /// <summary>
        /// Get or set the standard type for this definition
        /// </summary>
        public SPParamType ParamType { get; set; }

        /// <summary>
        /// Get or set the length of this definition (applicable to string types)
        /// Length only applies to VARCHAR, CHAR, and BINARY
        /// </summary>
        public NullableInteger Length { get; set; }

        /// <summary>
        /// Get or set the precision of this definition (applicable to Decimal types)
        /// Precision only applies only to DECIMAL
        /// </summary>
        public NullableInteger Precision { get; set; }

        /// <summary>
        /// Get or set the scale of this definition (applicable to Decimal types)
        /// Scale only applies only to DECIMAL
        /// </summary>
        public NullableInteger Scale { get; set; }

        /// <summary>
        /// Get or set the actual name of this type in a database (used when this definition refers to a custom type)
        /// </summary>
        public string ActualType { get; set; }

        /// <summary>
        /// Returns the string "TypeDefintion"
        /// </summary>
        public string Name { get { return "TypeDefinition"; } }

        /// <summary>
        /// Guarantees that this definition represents a valid, permittable column type with appropriate attributes
        /// </summary>
        /// <param name="context">object used for tracking validation information</param>
        public void ValidateSelfAndChildren(Validation.SchemaValidationContext context) {
            //check if there are any modifer arguments here that we don't know about
            ICollection<string> unusedModifierArgs = new HashSet<string>();
            if (Length != null) unusedModifierArgs.Add("Length");
            if (Precision != null) unusedModifierArgs.Add("Precision");
            if (Scale != null) unusedModifierArgs.Add("Scale");
            if (ActualType != null) unusedModifierArgs.Add("ActualType");


            switch (ParamType) {
                case SPParamType.DECIMAL:
                    if (!unusedModifierArgs.Remove("Precision")) {
                        context.AddError("DECIMAL type lacks Precision specifier");
                    } else if (Precision.Value < 1) {
                        context.AddError("Precision must be > 0");
                    }
                    if (!unusedModifierArgs.Remove("Scale")) {
                        context.AddError("DECIMAL type lacks Scale specifier");
                    } else if (Scale.Value < 0) {
                        context.AddError("Scale must be >= 0");
                    }
                    break;
                case SPParamType.CHAR:
                case SPParamType.VARCHAR:
                case SPParamType.NVARCHAR:
                case SPParamType.BINARY:
                    if (!unusedModifierArgs.Remove("Length")) {
                        context.AddError(ParamType.ToString() + " type lacks Length specifier");
                    } else {
                        int length = Length.Value;
                        if (length < 1) {
                            context.AddError("length for " + ParamType + " must be > 0");
                        }
                        // The upper limits are 2000 for NVARCHAR and BINARY and 4000 for VARCHAR
                        // and CHAR. A length below 1 adds its error and then still goes through
                        // this chain.
                        if (ParamType == SPParamType.NVARCHAR && length > 2000) {
                            context.AddError("NVARCHAR types must have length <= 2000 characters");
                        } else if (ParamType == SPParamType.BINARY && length > 2000) {
                            context.AddError("BINARY types must have length <= 2000 bytes");
                        } else if (ParamType == SPParamType.VARCHAR && length > 4000) {
                            context.AddError("VARCHAR types must have length <= 4000 bytes");
                        } else if (ParamType == SPParamType.CHAR && length > 4000) {
                            context.AddError("CHAR types must have length <= 4000 bytes");
                        }
                    }
                    break;
                case SPParamType.UNKNOWN:
                    //check to make sure the class is used, and what not
                    unusedModifierArgs.Remove("ActualType");
                    // UNKNOWN always produces an error, so a custom type never passes validation.
                    // An empty ActualType adds a second error.
                    context.AddError("Type definition has unsupported column type: " + ActualType);
                    if (string.IsNullOrEmpty(ActualType)) {
                        context.AddError("Got empty ActualType declaration with UNKNOWN column type");
                    }
                    break;
                // INVALID is grouped with the simple types, so a default-constructed definition
                // passes validation when no modifiers are set.
                case SPParamType.INT:
                case SPParamType.INVALID:
                case SPParamType.TEXT:
                case SPParamType.BLOB:
                case SPParamType.NTEXT:
                case SPParamType.ENUM:
                case SPParamType.BIT:
                case SPParamType.BIGINT:
                case SPParamType.DATETIME:
                case SPParamType.GUID:
                case SPParamType.MEDIUM:
                case SPParamType.SHORT:
                case SPParamType.BYTE:
                case SPParamType.TIMESTAMP:
                    //no validation needed for these types
                    break;
                // This is reached only for enum values that are not listed above.
                default:
                    context.AddError("Unsupported type: " + ParamType);
                    break;
            }

            foreach (string s in unusedModifierArgs) {
                context.AddError("Unexpected attribute " + s + " given for " + ParamType + " type");
            }
        }

        /// <summary>
        /// Gets whether or not this column can be set to auto_increment and still be correct
        /// </summary>
        public bool CanAutoIncrement { get { return SPParamTypeHelper.CanCastToLong(ParamType); } }

        /// <summary>
        /// Gets whether or not the default value is valid
        /// </summary>
        /// <param name="defaultValue">value to validate as default for this definition</param>
        public bool IsValidDefault(string defaultValue) {
            if (defaultValue == null)
                throw new ArgumentNullException("defaultValue");

            // Any exception thrown by the conversion counts as an invalid default. That includes
            // parse failures and the BIT range error.
            try {
                ConvertDefaultStringToObject(defaultValue);
            } catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Converts default string to object
        /// </summary>
        /// <param name="defaultValue"></param>
        public object ConvertDefaultStringToObject(string defaultValue) {
            if (defaultValue == null)
                throw new ArgumentNullException("defaultValue");

            switch (ParamType) {
                case SPParamType.TIMESTAMP:
                    // "now" is resolved to the local clock time at the moment of conversion, not
                    // at insert time.
                    if (defaultValue == "now")
                        return DateTime.Now; //return a DotNet DateTime object
                    // DateTime.Parse uses the current culture, unlike the numeric branches, which
                    // use the invariant culture.
                    return DateTime.Parse(defaultValue);
                case SPParamType.DATETIME:
                    return DateTime.Parse(defaultValue);
                case SPParamType.BIT:
                    if (defaultValue == "0")
                        return false;
                    if (defaultValue == "1")
                        return true;
                    throw new ArgumentOutOfRangeException("defaultValue", defaultValue,
                                                          "invalid default value for BIT (must be 0 or 1)");
                case SPParamType.BIGINT:
                case SPParamType.BYTE:
                case SPParamType.INT:
                case SPParamType.MEDIUM:
                case SPParamType.SHORT:
                    // Every integer width, BIGINT included, is parsed as a 32-bit int, so a value
                    // outside the int range throws OverflowException.
                    return int.Parse(defaultValue, NumberFormatInfo.InvariantInfo);
                case SPParamType.DECIMAL:
                    // DECIMAL defaults are parsed into a double, not a decimal.
                    return double.Parse(defaultValue, NumberFormatInfo.InvariantInfo);
                case SPParamType.CHAR:
                case SPParamType.NVARCHAR:
                case SPParamType.VARCHAR:
                    //mysql adds these kinds of defaults
                    if (defaultValue == "user") return "unknown";
                    return defaultValue;
                default:
                    // Types without a conversion return false rather than throwing, so
                    // IsValidDefault accepts any string for them.
                    return false;
            }
        }

        public override bool Equals(object obj) {
            TypeDefinition other = obj as TypeDefinition;
            if (other == null) return false;
            // Only ActualType is compared without regard to case. The numeric modifiers use
            // NullableInteger's own Equals.
            return ParamType == other.ParamType &&
                   object.Equals(Length, other.Length) &&
                   object.Equals(Precision, other.Precision) &&
                   object.Equals(Scale, other.Scale) &&
                   string.Equals(ActualType, other.ActualType, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode() {
            return CommonFunctions.GenerateHashCode(ParamType, Length, Precision, Scale, ActualType);
        }

        public override string ToString() {
            StringBuilder s = new StringBuilder("type=");
            // Example output: "type=decimal;precision=10;scale=2" or "type=unknown(SMALLMONEY)".
            if (ParamType == SPParamType.UNKNOWN) {
                s.Append("unknown(").Append(ActualType).Append(")");
            } else {
                s.Append(ParamType.ToString().ToLowerInvariant());
            }
            if (Length != null) {
                s.Append(";length=").Append(Length.Value);
            }
            if (Precision != null) {
                s.Append(";precision=").Append(Precision.Value);
            }
            if (Scale != null) {
                s.Append(";scale=").Append(Scale.Value);
            }
            return s.ToString();
        }
    }
}
