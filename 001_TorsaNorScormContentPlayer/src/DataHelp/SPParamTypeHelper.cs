/*
 * Maps type names and integer byte widths to SPParamType values and back, and answers which
 * integer types fit into wider .NET integer types. FromString and GetIntegerType produce a type,
 * while GetIntegerSizeInBytes reverses the width mapping. Each CanCastTo check calls the next
 * narrower one, so a type accepted by a narrower check is also accepted by every wider one.
 */
using System;

namespace TorsaNor.ScormContentPlayer.DataHelp {
    public static class SPParamTypeHelper {
        /// <summary>
        /// Matching ignores case because the input is lowered first, so "NVarChar" gives NVARCHAR;
        /// a null argument throws when ToLowerInvariant is called on it.
        /// </summary>
        public static SPParamType FromString(string paramType) {
            switch (paramType.ToLowerInvariant()) {
                case "bigint":
                    return SPParamType.BIGINT;
                case "binary":
                    return SPParamType.BINARY;
                case "bit":
                    return SPParamType.BIT;
                case "blob":
                    return SPParamType.BLOB;
                case "byte":
                    return SPParamType.BYTE;
                case "char":
                    return SPParamType.CHAR;
                case "datetime":
                    return SPParamType.DATETIME;
                case "decimal":
                    return SPParamType.DECIMAL;
                case "enum":
                    return SPParamType.ENUM;
                case "guid":
                    return SPParamType.GUID;
                case "int":
                    return SPParamType.INT;
                case "medium":
                    return SPParamType.MEDIUM;
                case "ntext":
                    return SPParamType.NTEXT;
                case "nvarchar":
                    return SPParamType.NVARCHAR;
                case "short":
                    return SPParamType.SHORT;
                case "text":
                    return SPParamType.TEXT;
                case "timestamp":
                    return SPParamType.TIMESTAMP;
                case "varchar":
                    return SPParamType.VARCHAR;
                // Names that match no case return UNKNOWN instead of throwing, so callers must
                // check for it themselves.
                default:
                    return SPParamType.UNKNOWN;
            }
        }

        /// <summary>
        ///     Checks number of bytes desired by integer and returns an appropriate SPParamType
        /// </summary>
        public static SPParamType GetIntegerType(int bytes) {
            // Only the widths 1, 2, 3, 4 and 8 are accepted; for example 5 or 0 throws.
            // GetIntegerSizeInBytes is the inverse, so GetIntegerSizeInBytes(GetIntegerType(3))
            // returns 3.
            switch (bytes) {
                case 1:
                    return SPParamType.BYTE;
                case 2:
                    return SPParamType.SHORT;
                case 3:
                    return SPParamType.MEDIUM;
                case 4:
                    return SPParamType.INT;
                case 8:
                    return SPParamType.BIGINT;
                default:
                    throw new ArgumentOutOfRangeException(nameof(bytes), bytes,
                        "not a valid integer column width");
            }
        }

        public static int GetIntegerSizeInBytes(SPParamType type) {
            switch (type) {
                case SPParamType.BYTE:
                    return 1;
                case SPParamType.SHORT:
                    return 2;
                case SPParamType.MEDIUM:
                    return 3;
                case SPParamType.INT:
                    return 4;
                case SPParamType.BIGINT:
                    return 8;
                default:
                    // DECIMAL and every other non-integer type throw here, even though
                    // IsNumericType accepts DECIMAL.
                    throw new ArgumentOutOfRangeException(nameof(type), type, "not a valid integer param type");
            }
        }

        public static bool CanCastToByte(SPParamType type) {
            return type == SPParamType.BYTE;
        }

        public static bool CanCastToShort(SPParamType type) {
            return CanCastToByte(type) || type == SPParamType.SHORT;
        }

        public static bool CanCastToInt(SPParamType type) {
            // MEDIUM is a 3-byte width, so it fits in an int alongside INT.
            return CanCastToShort(type) || type == SPParamType.MEDIUM || type == SPParamType.INT;
        }

        public static bool CanCastToLong(SPParamType type) {
            // BIGINT passes only this check and IsNumericType, not the narrower ones.
            return CanCastToInt(type) || type == SPParamType.BIGINT;
        }

        public static bool IsNumericType(SPParamType type) {
            // DECIMAL counts as numeric but fails every CanCastTo check.
            return CanCastToLong(type) || type == SPParamType.DECIMAL;
        }
    }
}
