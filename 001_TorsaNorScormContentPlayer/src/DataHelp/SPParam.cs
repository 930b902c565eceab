/*
 * Holds one named stored-procedure parameter and converts its value, as soon as it is assigned,
 * into a form that matches its SPParamType. Construction sets the name, then the type, then the
 * value. The value setter runs NormalizeParamValue through TryNormalizeParamValue, which turns
 * booleans and enums into integers, DateTimes into epoch milliseconds or UTC text, hex text into
 * bytes, and null into DBNull. Changing ParamType later runs the same conversion again on the
 * stored value. Static helpers classify types, infer a type from a CLR value and map sentinel
 * values to DBNull, and ToString gives a redacted description for logging.
 */
using System;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.ScormContentPlayer.DataHelp
{
    /// <summary>
    /// Represents an SPParam. This can be any type of SPParam.
    /// </summary>
    public class SPParam
    {
        /// <summary>
        /// Set when a DateTime is assigned, so ToString can show a value stored as epoch
        /// milliseconds as a date again; the renaming constructor copies it.
        /// </summary>
        private bool originallyDateTime = false;
        /// <summary>
        /// Stored without leading '@' or '?' characters; see ParamBaseName.
        /// </summary>
        private string paramBaseName;

        /// <summary>
        /// Holds the value already normalized for mParamType, with DBNull standing for null.
        /// </summary>
        private Object mParamValue;
        private SPParamType mParamType;

	    /// <summary>
	    /// Builds a parameter with an explicit type through the protected constructor and
	    /// InitializeSPParam, giving the same result as the three-argument public constructor.
	    /// </summary>
	    public static SPParam CreateNameConflictSPParam(String paramName, Object paramValue, SPParamType paramType)
	    {
		    SPParam returnParam = new SPParam();
		    returnParam.InitializeSPParam(paramName, paramValue, paramType);
		    return returnParam;
	    }

	    //------------------
	    // Constructors

	    /// <summary>
	    /// Just to make sure that it doesn't get used.
	    /// There is a SPParam with no parameters constructor that is marked protected for use by derived classes.
	    /// </summary>
        protected SPParam()
		{
		    // The public constructors and the renaming constructor all chain here, so the Oracle
		    // LOB flag starts false unless it is copied or set later.
		    ShouldBeBoundAsLobOnOracle = false;
		}

        /// <summary>
        /// Constructor that should be used by outside code. Causes parameter type to be automatically discovered. This must match standard definitions on the SQL product in use.
        /// </summary>
        /// <param name="paramName">Name that the parameter will have.</param>
        /// <param name="paramValue">Value of the parameter.</param>
        public SPParam(String paramName, Object paramValue) : this()
		{
			// InferParamType runs before initialization and throws ArgumentException for null or
			// DBNull, so a null value needs the constructor that takes an explicit type.
			InitializeSPParam(paramName, paramValue, InferParamType(paramValue));
		}

        /// <summary>
        /// Constructor that should be used by outside code. Specifies the type of the parameter. This must match standard definitions on the SQL product in use.
        /// </summary>
        /// <param name="paramName">Name that the parameter will have.</param>
        /// <param name="paramValue">Value of the parameter.</param>
        /// <param name="paramType">Type of the parameter.</param>
        public SPParam(String paramName, Object paramValue, SPParamType paramType) : this()
        {
            InitializeSPParam(paramName, paramValue, paramType);
        }

	    //------------------
	    // Initialization methods

	    protected void InitializeSPParam(String paramName, Object paramValue, SPParamType paramType)
	    {
		    // Name and type are set before the value because the ParamValue setter normalizes
		    // against ParamType and passes ParamBaseName for redaction; setting the value first
		    // would convert it against whatever type the field held before.
		    ParamBaseName = paramName;
		    mParamType = paramType;
		    ParamValue = paramValue;
	    }

        /// <summary>
        /// Copies the already normalized value straight into the field and skips the setter, so the
        /// copy is not converted again; only the name differs.
        /// </summary>
        protected SPParam(SPParam original, String newName) : this()
        {
            ParamBaseName = newName;
            mParamType = original.mParamType;
            mParamValue = original.mParamValue;
            originallyDateTime = original.originallyDateTime;
            ShouldBeBoundAsLobOnOracle = original.ShouldBeBoundAsLobOnOracle;
        }

        /// <summary>
        /// The base version returns a plain SPParam built by the renaming constructor; a derived
        /// class keeps its own fields only by overriding this.
        /// </summary>
        public virtual SPParam GetRenamedCopy(String newName)
        {
            return new SPParam(this, newName);
        }

        //------------------
        // Static

        public static Boolean IsStringType(SPParamType paramType)
		{
		    // These five types are the ones whose values NormalizeParamValue turns into strings
		    // and whose length the ParamValue getter checks.
		    switch(paramType)
		    {
		        case SPParamType.NTEXT:
		        case SPParamType.VARCHAR:
                case SPParamType.NVARCHAR:
		        case SPParamType.CHAR:
		        case SPParamType.TEXT:
		            return true;
		        default:
		            return false;
		    }

		}

        public static Boolean IsIntegerType(SPParamType paramType)
		{
		    // BIT and ENUM count as integer types alongside the numeric widths.
		    switch(paramType)
		    {
		        case SPParamType.INT:
		        case SPParamType.SHORT:
		        case SPParamType.ENUM:
                case SPParamType.BYTE:
                case SPParamType.MEDIUM:
                case SPParamType.BIGINT:
                case SPParamType.BIT:
		            return true;
		        default:
		            return false;
		    }

		}

        public static Boolean IsDateTimeType(SPParamType paramType)
        {
            // These two types accept long epoch milliseconds in NormalizeParamValue and a sentinel
            // date in CanonicalizeNullValues.
            return paramType == SPParamType.DATETIME || paramType == SPParamType.TIMESTAMP;
        }

		/// <summary>
		/// Converts the passed value to a value appropriate for the parameter (i.e. enums to ints)
		/// </summary>
		private static Object NormalizeParamValue(Object paramValue, SPParamType paramType, String paramName)
		{
		    // Null and DBNull both become DBNull before any type check, so every later branch
		    // works on a non-null value.
		    if(paramValue == null || paramValue == DBNull.Value)
		        return DBNull.Value;

		    Type objType = paramValue.GetType();

		    // Branch order matters: BIT, ENUM and BIGINT are checked before the general
		    // CanCastToInt branch, so a DateTime given for BIGINT becomes epoch milliseconds
		    // instead of reaching Int32.Parse.
		    if(paramType == SPParamType.BIT)
		    {
		        if(objType == BoxedTypes.Boolean)
		        {
		            // true gives 1 and false gives 0; an integer gives 0 only when it is 0 and 1
		            // otherwise, so 5 becomes 1.
		            paramValue = (Boolean)paramValue == true ? 1 : 0;
		        }
		        else if(BoxedTypes.Integer.IsAssignableFrom(objType))
		        {
                    paramValue = (Int32)paramValue == 0 ? 0 : 1;		            
		        }
                else if (objType == typeof(NullableBoolean))
                {
                    // Reads the wrapper's Value, giving 1 for true and 0 otherwise.
                    paramValue = ((NullableBoolean)paramValue).Value == true ? 1 : 0;
                }
		        else
		        {
		            // Any other value type for BIT throws, and TryNormalizeParamValue rethrows it
		            // as an ArgumentException.
		            throw BuildInvalidNormalizeArgument(paramValue, objType, paramName, SPParamType.BIT, "must be an boolean or integer.");
		        }
		    }
		    else if(paramType == SPParamType.ENUM)
		    {
		        if(objType.IsEnum)
		        {
		            // Enum values are stored as their ordinal from EnumUtil rather than as the
		            // enum object.
		            paramValue = EnumUtil.OrdinalValue((Enum)paramValue);
		        }
		        else if(BoxedTypes.Integer.IsAssignableFrom(objType))
		        {
		            paramValue = (Int32)paramValue;
		        }
		        else
		        {
					throw BuildInvalidNormalizeArgument(paramValue, objType, paramName, SPParamType.ENUM, "must be an enum, or integer.");
		        }
		    }
		    else if(paramType == SPParamType.BIGINT)
		    {
		        // Only a DateTime is converted; any other BIGINT value is kept as given.
		        if(objType == typeof(DateTime))
		        {
		            paramValue = DateUtil.GetUnixEpochMS((DateTime)paramValue);
		        }
		    }
		    else if(SPParamTypeHelper.CanCastToInt(paramType))
		    {
		        // Booleans become 1 or 0 and enums their ordinal; anything else is parsed from its
		        // ToString text, so the string "42" becomes 42 and non-numeric text throws a
		        // FormatException that TryNormalizeParamValue rethrows.
		        if(objType == BoxedTypes.Boolean)
		        {
		            paramValue = ((Boolean)paramValue == true ? 1 : 0);
		        }
		        else if(objType.IsEnum)
		        {
		            paramValue = EnumUtil.OrdinalValue((Enum)paramValue);
		        }
		        else
                {
                    paramValue = Int32.Parse(paramValue.ToString());
		        }
		    }
		    else if(paramType == SPParamType.BINARY && paramValue is string)
		    {
		        // A hex string is decoded to bytes; any non-string value for BINARY passes through
		        // unchanged.
		        paramValue = EncryptUtils.ConvertHexStringToData((string)paramValue);
		    }
		    else if(paramType == SPParamType.GUID && paramValue is Guid)
		    {
		        // Guid values are stored as their string form.
		        paramValue = paramValue.ToString();
		    }
            else if (IsDateTimeType(paramType))
            {
                // A long is read as Unix epoch milliseconds and turned back into a DateTime; other
                // values are left as they are.
                if (BoxedTypes.Long.IsAssignableFrom(objType))
                {
                    paramValue = DateUtil.FromUnixEpochMS((long)paramValue);
                }
            }
            else if (IsStringType(paramType))
            {
                // A DateTime becomes UTC text with milliseconds and a Z suffix, formatted with the
                // invariant culture so the text does not depend on the server's culture.
                if (objType == typeof(DateTime))
                {
                    var dateTimeParam = (DateTime)paramValue;
                    const String dateTimeFormatString = "yyyy-MM-ddTHH:mm:ss.fffZ";
                    paramValue = dateTimeParam.ToUniversalTime().ToString(dateTimeFormatString,
                        System.Globalization.CultureInfo.InvariantCulture);
                }

                // Every value given for a string type ends up as a string, and the ParamValue
                // getter relies on this when it casts to String.
                paramValue = paramValue.ToString();
            }
		    // Values that match no branch are returned unchanged.
		    return paramValue;
		}

        /// <summary>
        /// Any failure during normalization, including the InvalidArgumentException built below, is
        /// rethrown as an ArgumentException whose message carries the redacted value and the target
        /// type, with the original exception as the inner one.
        /// </summary>
        private static Object TryNormalizeParamValue(Object paramValue, SPParamType paramType, string paramName)
        {
            try
            {
                return NormalizeParamValue(paramValue, paramType, paramName);
            }
            catch (Exception e)
            {
                const String errorMessage = "Exception converting ({0}) to {1}.";
                throw new ArgumentException(String.Format(errorMessage, LogRedactor.Redact(paramValue, paramName), paramType), e);
            }
        }

        private static Exception BuildInvalidNormalizeArgument(Object value, Type valueType, string paramName,
            SPParamType targetType, string mustBe)
        {
            const String message = "Cannot normalize {0} of type {1} to {2}; {3}";
            // The value is redacted by parameter name before it enters the message, then wrapped
            // in NoRedactionToStringWrapper.
            return new InvalidArgumentException(String.Format(message, new NoRedactionToStringWrapper(LogRedactor.Redact(value, paramName)), valueType, targetType, mustBe));
        }

        /// <summary>
        /// Returns a best guess type based on the object passed in.
        /// </summary>
        protected static SPParamType InferParamType(Object paramValue)
		{
            // A type cannot be inferred without an instance, so null and DBNull are rejected.
            if (paramValue == null || paramValue == DBNull.Value)
		    {
                throw new ArgumentException("Parameter type cannot be inferred for null parameters.");
		    }

		    Type objType = paramValue.GetType();

		    return InferParamTypeFromObjType(objType);

		}
        public static SPParamType InferParamTypeFromObjType(Type paramType)
		{
		    // Checks run in this order: short and int map to INT, long to BIGINT, double and
		    // decimal to DECIMAL, string to NVARCHAR, and string[] or byte[][] to MULTISTRING; any
		    // type not listed throws ArgumentException.
		    if(paramType == BoxedTypes.Boolean)
		    {
		        return SPParamType.BIT;
		    }
		    else if(paramType == typeof(byte[]))
		    {
		        return SPParamType.BLOB;
		    }
		    else if(typeof(DateTime).IsAssignableFrom(paramType))
		    {
		        return SPParamType.DATETIME;
		    }
		    else if(paramType == BoxedTypes.Double || paramType == BoxedTypes.Decimal)
		    {
		        return SPParamType.DECIMAL;
		    }
		    else if(paramType.IsEnum)
		    {
		        return SPParamType.ENUM;
		    }
		    else if(paramType == BoxedTypes.Short || paramType == BoxedTypes.Integer)
		    {
		        return SPParamType.INT;
		    }
            else if (paramType == BoxedTypes.Long)
            {
                return SPParamType.BIGINT;
            }
            else if (paramType == typeof(string))
		    {
		        return SPParamType.NVARCHAR;
		    }
            else if (paramType == typeof(Guid))
            {
                return SPParamType.GUID;
            }
            else if (paramType == typeof(string[]) || paramType == typeof(byte[][]))
            {
                return SPParamType.MULTISTRING;
            }
            else
		    {
                throw new ArgumentException(string.Format("Cannot infer the SPParamType for values of type {0}.", paramType));
		    }
		}

	    /// <summary>
		/// Returns paramValue transformed so that values that are equivalent to null are converted to proper DBNull values.
        /// Note that only the highest precision numeric types (int, long, etc) are tested, casted lower values are not.
		/// </summary>
		/// <param name="paramValue"></param>
		protected static Object CanonicalizeNullValues(Object paramValue, SPParamType paramType)
	    {
            // DBNull is returned as is, and null becomes DBNull before any cast is tried.
            if(paramValue == DBNull.Value)
                return paramValue;

	        if(paramValue == null)
                paramValue = DBNull.Value;
	        else if(paramType == SPParamType.DECIMAL)
	        {
	            // Each cast unboxes, so the value must be boxed as exactly Double for DECIMAL,
	            // Int32 for ENUM and INT, Int64 for BIGINT, or DateTime for the date types, or an
	            // InvalidCastException is thrown.
	            Double val = (Double)paramValue;
                if(val == Double.MinValue)
                    paramValue = DBNull.Value;
	        }
	        else if(paramType == SPParamType.ENUM)
	        {
	            Int32 val = (Int32)paramValue;
                // An ENUM value of 0 is always turned into DBNull here.
                if(val == 0)
                    paramValue = DBNull.Value;
	        }
	        else if(paramType == SPParamType.INT)
	        {
	            Int32 val = (Int32)paramValue;
                if(val == Int32.MinValue)
                    paramValue = DBNull.Value;
	        }
	        else if(paramType == SPParamType.BIGINT)
	        {
	            Int64 val = (Int64)paramValue;
                if (val == Int64.MinValue)
                    paramValue = DBNull.Value;
	        }
	        else if(paramType == SPParamType.DATETIME || paramType == SPParamType.TIMESTAMP)
	        {
	            DateTime val = (DateTime)paramValue;
                if (val == Constants.NullDateTime)
	                paramValue = DBNull.Value;
	        }

	        return paramValue;
	    }


        //------------------
        // Properties
        public String ParamBaseName
        {
            get { return paramBaseName; }
            private set
            {
                // Null or empty names throw; a name made only of '@' and '?' passes this check and
                // trims to empty.
                if (String.IsNullOrEmpty(value)) throw new ArgumentNullException("value");

                // All leading '@' and '?' characters are removed in any mix, so
                // "@engine_tenant_id" and "?@engine_tenant_id" both store "engine_tenant_id".
                paramBaseName = value.TrimStart('@', '?');
            }
        }
        public String ParamPrefixedName
        {
            // Adds exactly one '@' to the stored name, whatever prefix the caller supplied.
            get { return "@" + ParamBaseName; }
        }

        public Object ParamValue
        {
            get
            {
                // For string types every read casts the stored value to String and compares its
                // length with MaxPersistableStringLength from the base settings; a failure in this
                // block is reported as a ScormContentPlayerApplicationException.
                if (mParamValue != DBNull.Value && IsStringType(ParamType))
                {
                    try
                    {
                        String strVal = (String)mParamValue;
                        int maxLength = Logic.Configuration.ConfigurationManager.GetBaseSettings().MaxPersistableStringLength;
                        if (strVal.Length > maxLength)
                        {
                            string messageFormat = Logic.Integration.Implementation.GetString("Parameter {0} (type {3}) has a length of {1}, which exceeds maximum of {2} characters.",
                                ParamPrefixedName, strVal.Length, maxLength, mParamType);
                            throw new ScormContentPlayerApplicationException(messageFormat);
                        }
                    }
                    catch (Exception e)
                    {
                        string messageFormat = Logic.Integration.Implementation.GetString("Parameter (name {0} , type {1}) can not be converted to a string.", ParamPrefixedName, mParamType);
                        throw new ScormContentPlayerApplicationException(messageFormat, e);
                    }
                }

                return mParamValue;
            }
            set
            {
                // Recorded before normalization because a DateTime may be stored as a long, for
                // example under BIGINT.
                if(value is DateTime) originallyDateTime = true;
                // Normalizes with the current type and name, so the type must already be set.
                mParamValue = TryNormalizeParamValue(value, ParamType, ParamBaseName);
            }

        }

        public Boolean ParamValueAsBoolean
        {
            get
            {
                // Only BIT parameters qualify, and a DBNull value throws instead of reading as
                // false; normalization stores BIT values as 0 or 1, so the int test covers the
                // usual case.
                if (ParamType != SPParamType.BIT)
                    throw new ScormContentPlayerApplicationException(
                        string.Format("Parameters of type {0} do not have a valid Boolean representation.",
                            ParamType));
                else if(ParamValue == DBNull.Value)
                    throw new ScormContentPlayerApplicationException("Null parameters do not have a valid Boolean representation.");
                else if( ParamValue is int )
                    return ( int ) ParamValue != 0;
                else
                    return (Boolean)ParamValue;
            }
        }

        public SPParamType ParamType
        {
            get
            {
                return mParamType;
            }
            set
            {
                // Assigning a type converts the already stored value again; for example, a BIT
                // value of 1 switched to a string type becomes "1".
                mParamType = value;
                
                // Re-normalize to ensure that conversions are still appropriate, etc.
                mParamValue = TryNormalizeParamValue(mParamValue, mParamType, ParamBaseName);
            }
        }

        //-----------------------------
        // ToString

	    public override String ToString()
	    {
            // A value assigned as a DateTime and stored as a long is shown as the DateTime again,
            // and its type is labeled "DateTime(BigInt)".
            object paramVal = originallyDateTime && mParamValue is long ? DateUtil.FromUnixEpochMS((long) mParamValue) : mParamValue;
            string paramType = originallyDateTime && mParamValue is long ? "DateTime(BigInt)" : mParamType.ToString();

            if (ShouldBeBoundAsLobOnOracle)
            {
                paramType = "lob-bound " + paramType;
            }

		    // For a null value the CLR type prints as empty.
		    Type paramObjType = paramVal?.GetType();

		    // The value is wrapped and passed through LogRedactor.Redact with the parameter name,
		    // so the text carries the redactor's output and not the raw value.
		    return string.Format( "{0} -- {1} ({2}/{3}): {4}", 
		        GetTypeString(), 
		        this.ParamBaseName,
		        paramObjType, 
                paramType, 
                LogRedactor.Redact(new NoRedactionToStringWrapper(paramVal), ParamBaseName));
	    }

	    protected virtual string GetTypeString()
	    {
		    // Returns the runtime class name, so ToString names a derived class without it having
		    // to override this.
		    return GetType().Name;
	    }

	    /// <summary>
	    /// No conversion here reads this flag; the renaming constructor copies it, and ToString
	    /// shows it as a "lob-bound" prefix.
	    /// </summary>
	    public bool ShouldBeBoundAsLobOnOracle { get; set; }
	}
}
