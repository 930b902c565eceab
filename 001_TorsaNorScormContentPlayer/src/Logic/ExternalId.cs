using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.ScormContentPlayer.Logic {

    /// <summary>
    /// Wrapper for the multiple fields that make
    /// up an external id. Serializes the id to and from strings and dictionaries
    /// (keyname-value pairs) and builds SQL clauses and parameters over its columns.
    /// </summary>
    public class ExternalId {

        /// <summary>
        /// Field metadata is built once per concrete type and shared by all instances. Adds take
        /// the lock and publish a new copy of the map, so reads do not need the lock.
        /// </summary>
        private static volatile IDictionary<Type, ExternalIdFieldsInfo> FieldInfo = new Dictionary<Type, ExternalIdFieldsInfo>();

        private static readonly object FieldInfoLock = new object();

        /// <summary>
        /// Marks a dictionary produced by string parsing, so its values are not decoded as database values
        /// </summary>
        private const string FromStringFlag = "__________from~string_____";

        public const string PARAM_DELIMITER_REPLACEMENT = "_ex";

        public const string NAME_VALUE_DELIMITER_REPLACEMENT = "_pi";

        private ExternalIdCache<ICache<string, object>> cachedKeyValues;

        /// <summary>
        /// Factory method
        /// </summary>
        protected static ExternalId Create(Type idType, string serialized, bool nullIfEmpty) {

            ExternalId ret;
            if (idType == typeof(ExternalConfiguration)) {
                ret = Integration.Implementation.GetExternalConfigurationObject();
            }
            else if (idType == typeof(ExternalPackageId)) {
                ret = Integration.Implementation.GetExternalPackageIdObject();
            }
            else if (idType == typeof(ExternalRegistrationId)) {
                ret = Integration.Implementation.GetExternalRegistrationIdObject();
            }
            else {
                throw new ArgumentException("Unrecognized type: " + idType, "idType");
            }

            // With an empty string and nullIfEmpty off, the id is still parsed. Parsing throws if
            // explicit fields are required.
            if (String.IsNullOrEmpty(serialized)) {
                if (nullIfEmpty) {
                    return null;
                }
            }
            ret.ParseFromString(serialized);
            return ret;
        }

        public ExternalId() {
            EnsureFieldsAreDiscovered();
            cachedKeyValues = new ExternalIdCache<ICache<string, object>>(this);
        }

        /// <summary>
        /// Keyed dictionary cache
        /// </summary>
        protected void CacheItem(string key, object item) {
            ICache<string, object> cache = GetCache();
            cache[key] = item;
        }

        /// <summary>
        /// Keyed dictionary cache
        /// </summary>
        protected object GetCachedItem(string key) {
            ICache<string, object> cache = GetCache();
            return cache[key];
        }

        #region Cache

        /// <summary>
        /// Retrieves the cached lookup table, creating it if there is none
        /// </summary>
        private ICache<string, object> GetCache() {
            ICache<string, object> cache = cachedKeyValues.GetValue();
            if (cache == null) {
                // A new cache is made the first time it is needed and stored through
                // cachedKeyValues for later calls.
                cache = new SizeTriggeredResetCache<string, object>(1000, 30000);
                cachedKeyValues.CacheValue(cache);
            }
            return cache;
        }

        #endregion

        # region Field discovery
        private void EnsureFieldsAreDiscovered() {
            Type thisType = GetType();
            if (FieldInfo.ContainsKey(thisType)) {
                return;
            }
            // Checks again under the lock, since another thread may have added the type after the
            // unlocked check.
            lock (FieldInfoLock) {
                if (FieldInfo.ContainsKey(thisType)) {
                    return;
                }
                IDictionary<Type, ExternalIdFieldsInfo> copy = new Dictionary<Type, ExternalIdFieldsInfo>(FieldInfo);
                copy.Add(thisType, new ExternalIdFieldsInfo(this));
                FieldInfo = copy;
            }
        }

        public IList<String> AllFields {
            get { return FieldInfo[GetType()].AllFields; }
        }

        /// <gist>
        /// A version of AllFields that translates CamelCase field names to underscored column names
        /// </gist>
        public IList<String> AllDatabaseColumns {
            get {
                IList<String> outLst = new List<String>();
                foreach (string field in AllFields) {
                    outLst.Add(CommonFunctions.CamelCaseToUnderscores(field));
                }
                return outLst;
            }
        }

        /// <gist>
        /// Maps normalized field names to the real field names
        /// </gist>
        private IDictionary<string, string> NormalizedFields {
            get { return FieldInfo[GetType()].NormalizedFields; }
        }

        public IList<String> AllDefaultableFields {
            get { return FieldInfo[GetType()].AllDefaultableFields; }
        }

        public IList<String> ExplicitFields {
            get { return FieldInfo[GetType()].ExplicitFields; }
        }

        public IList<String> RegularDefaultFields {
            get { return FieldInfo[GetType()].RegularDefaultFields; }
        }

        public IList<String> LowPriorityDefaultFields {
            get { return FieldInfo[GetType()].LowpriDefaultFields; }
        }

        /// <gist>
        /// Can be used to reset all default values to their defaults if field values have been changed.
        /// </gist>
        public void InitializeAllDefaultFields() {
            foreach (string field in AllDefaultableFields) {
                // Every defaultable field must be a public field of this type, because GetField
                // returns null otherwise.
                GetType().GetField(field).SetValue(this, DefaultFieldValues[field]);
            }
        }

        public IDictionary<String, object> DefaultFieldValues {
            get {
                return FieldInfo[GetType()].DefaultFieldValues;
            }
        }
        #endregion

        #region Serialization/Deserialization

        /// <gist> The character that delimits key/value pairs within a serialized instance </gist>
        public virtual char PARAM_DELIMITER {
            get { return '!'; }
        }

        /// <gist> The character that delimits keys from their values within a serialized instance </gist>
        public virtual char NAME_VALUE_DELIMITER {
            get { return '|'; }
        }

        public IDictionary<string, object> ToIDictionary() {
            IDictionary<string, object> returnVal = new Dictionary<string, object>();
            foreach (string field in AllFields) {
                returnVal.Add(field, GetType().GetField(field).GetValue(this));
            }
            return returnVal;
        }

        /// <summary> Serialize to a string, encrypted if external id encryption is enabled </summary>
        public String PersistToString() {
            return PersistToString(true);
        }

        public string PersistToString(bool encrypt) {
            string retVal = PersistToStringUnencrypted();
            if (encrypt && ConfigurationManager.GetSystemSettings().EnableExternalIdEncryption)
            {
                retVal = HttpUtility.UrlEncode(Integration.Implementation.Encrypt(retVal));
            }
            return retVal;
        }

        protected virtual string PersistToStringUnencrypted()
        {
            return PersistToStringUnencrypted(ConfigurationManager.GetSystemSettings().AbbreviatedExternalIdSerializationEnabled);
        }

        /// <gist>
        /// Returns the name of the single field whose value alone can be serialized without loss, or null
        /// </gist>
        protected string GetSingleFieldToSerializeIfPossible() {
            // Picks the single field whose value, written alone, the parser can map back to a
            // field. The parser takes the first non-empty category among explicit, regular default
            // and low priority, so every earlier category must be empty. Any default fields left
            // out must hold values the parser would restore.
            if (ExplicitFields.Count == 1 && AllDefaultFieldsHaveDefaultValues()) {
                return ExplicitFields[0];
            }
            if (ExplicitFields.Count == 0 && RegularDefaultFields.Count == 1 && !AllDefaultFieldsHaveDefaultValues() && AllLowPriorityFieldsHaveDefaultValues()) {
                return RegularDefaultFields[0];
            }
            if (ExplicitFields.Count == 0 && RegularDefaultFields.Count == 0 && LowPriorityDefaultFields.Count == 1 && !AllLowPriorityFieldsHaveDefaultValues()) {
                return LowPriorityDefaultFields[0];
            }
            return null;
        }

        /// <gist>
        ///     Serializes this instance into name-value pairs. With abbreviated syntax, a single field value is
        ///     written alone when that is lossless, and fields holding their default values are left out.
        /// </gist>
        private String PersistToStringUnencrypted(bool allowAbbreviatedSyntax) {
            
            if (allowAbbreviatedSyntax) {
                string singleton = GetSingleFieldToSerializeIfPossible();
                if (singleton != null) {
                    string serializedInstance = SerializeMyField(singleton);
                    // A lone empty value would read back as an empty string with no fields.
                    // Writing "name|" keeps it as a named field with an empty value.
                    if (serializedInstance != String.Empty) {
                        return serializedInstance;
                    } else {
                        //empty strings must use full name-value syntax instead of abbreviated syntax so they can be deserialized...
                        return singleton + NAME_VALUE_DELIMITER;
                    }
                }
            }

            Type thisType = GetType();
            System.Text.StringBuilder ret = new System.Text.StringBuilder();
            IDictionary<string, object> defaults = DefaultFieldValues;
            foreach (string field in AllFields) {
                object val = thisType.GetField(field).GetValue(this);
                // Fields equal to their defaults are left out, and parsing leaves them at their
                // defaults. With abbreviated syntax off, every field is written so the string
                // stands alone.
                if (allowAbbreviatedSyntax && defaults.ContainsKey(field) && defaults[field].Equals(val)) {
                    // With parity deserialization, will autopopulate correct default
                    continue;
                }
                ret.Append(field).Append(NAME_VALUE_DELIMITER).Append(SerializeMyField(field)).Append(PARAM_DELIMITER);
            }
            if (ret.Length > 0) {
                // Remove the delimiter that was put there after each element in AllFields
                ret.Remove(ret.Length - 1, 1);
            }
            return ret.ToString();
        }

        private string SerializeMyField(string fieldName) {
            Object val = GetType().GetField(fieldName).GetValue(this);
            string strval = (val == null) ? String.Empty : val.ToString();
            // Values containing either delimiter are rejected rather than escaped, since parsing
            // splits on them with no escape rule.
            if (strval.Contains(NAME_VALUE_DELIMITER.ToString()) || strval.Contains(PARAM_DELIMITER.ToString())) {
                throw new InvalidOperationException("Cannot serialize field with metacharacters in serialization: " + strval);
            }
            return strval;
        }

        public bool AllDefaultFieldsHaveDefaultValues() {
            Type thisType = GetType();
            foreach (string field in AllDefaultableFields) {
                Object vThis = thisType.GetField(field).GetValue(this);
                Object vDefault = DefaultFieldValues[field];
                // vThis.Equals throws on a null field value, so defaultable fields are taken to be
                // non-null.
                if (!vThis.Equals(vDefault)) {
                    return false;
                }
            }
            return true;
        }

        private bool AllLowPriorityFieldsHaveDefaultValues() {
            Type thisType = GetType();
            foreach (string field in LowPriorityDefaultFields) {
                Object vThis = thisType.GetField(field).GetValue(this);
                Object vDefault = DefaultFieldValues[field];
                if (!vThis.Equals(vDefault)) {
                    return false;
                }
            }
            return true;
        }

        /// <gist>
        /// The inverse of SerializeMyField - deserialzes the string value into the field value.
        /// Assumes delimiter characters have already been filtered from val</gist>
        private void SetMyFieldFromString(string fieldName, string val, bool fromDB) {
            FieldInfo fi = GetType().GetField(fieldName);
            Type type = fi.FieldType;
            Object obj;
            if (type == typeof(string)) {
                if (fromDB) {
                    // Ascii keys coming from the database are stored Latin-encoded
                    if (IsAsciiKey(fi)) {
                        obj = CommonFunctions.DecodeFromLatinCharSet(val);
                    }
                    else {
                        obj = val;
                    }
                } else {
                    obj = val;
                }
            }
            else if (fromDB && type == typeof(bool) && (val == "0" || val == "1")) {
                // A bit column reads back as 0 or 1 where BIT maps to an integer column (PostgreSQL).
                obj = val == "1";
            }
            else {

                // Non-string fields are set through the static Parse(string) of their type. A type
                // without one, or a value it cannot parse, makes this throw.
                obj = type.InvokeMember("Parse", BindingFlags.InvokeMethod, null, type, new object[] { val });
            }
            fi.SetValue(this, obj);
        }

        /// <gist>
        /// Responsible for deserializing instance from string serialization format.
        /// Handles strings serialized from a fully-populated instance, from the abbreviated syntax,
        /// or from an empty instance (an empty string).
        /// 
        /// Field names are matched after normalization.
        /// </gist>
        public void ParseFromString(string serialized) {
            ParseFromString(serialized, false);
        }

        public void ParseFromString(string serializedId, bool lenient) {
            ParseFromString(serializedId, lenient, true);
        }

        public void ParseFromString (string serializedId, bool lenient, bool isEncrypted)
        {
            string serialized = serializedId;
            if (isEncrypted && ConfigurationManager.GetSystemSettings().EnableExternalIdEncryption)
            {
                try {
                    // Encrypted ids are decoded twice and '+' restored from space because an id
                    // may arrive url-encoded twice and a plain decode turns '+' into a space. If
                    // that decryption or parse throws, the single-decode path below is tried; an
                    // exception from that second attempt is not caught.
                    serialized = Integration.Implementation.Decrypt(HttpUtility.UrlDecode(HttpUtility.UrlDecode(serialized)).Replace(" ", "+"));
                    ParseFromStringHelper(serialized, lenient);
                } catch {
                    serialized = serializedId;
                    serialized = Integration.Implementation.Decrypt(HttpUtility.UrlDecode(serialized));
                    ParseFromStringHelper(serialized, lenient);
                }
            }
            else
            {
                ParseFromStringHelper(serialized, lenient);
            }
        }
        
        /// <gist>
        ///     When the name-value delimiter appears only in url-encoded form, the serialized id is
        ///     url-decoded as many times as needed before it is parsed.
        /// </gist>
        private void ParseFromStringHelper (string serializedId, bool lenient)
        {
            if (serializedId != null) {
                // A delimiter in plain form means the string is already decoded, so no further
                // decoding is done.
                if (!serializedId.Contains(NAME_VALUE_DELIMITER.ToString())) {
                    serializedId = UrlDecodeIfNecessary(serializedId);
                }
            }
            IDictionary<string, object> dict = ParseFieldsFromDecryptedString(serializedId);
            dict.Add(FromStringFlag, true);
            ParseFromDictionary(dict, lenient);
        }

        private String UrlDecodeIfNecessary(String serializedId) {

            int numToDecode = NumberOfDecodesToPerform(serializedId);
            for (int i = 0; i < numToDecode; i++) {
                serializedId = HttpUtility.UrlDecode(serializedId);
            }
            return serializedId;
        }

        private int NumberOfDecodesToPerform(String serializedId) {
            String delimEncoded = HttpUtility.UrlEncode(NAME_VALUE_DELIMITER.ToString());

            // Since we're not sure how many times we'll need to decode it, compare against repeated encodings...

            String lcSerializedId = serializedId.ToLowerInvariant();

            // Tries the delimiter encoded once up to five times. If the first encoding matches the
            // id is decoded once, and so on. With no match it is decoded zero times and parsed as
            // given.
            for (int i = 1; i <= 5; i++) {
                if (lcSerializedId.Contains(delimEncoded.ToLowerInvariant())) {
                    return i;
                }
                delimEncoded = HttpUtility.UrlEncode(delimEncoded);
            }
            return 0;
        }

        protected virtual IDictionary<string, object> ParseFieldsFromDecryptedString(string serialized)
        {
            if (string.IsNullOrEmpty(serialized))
            {
                // An empty string is rejected when there are explicit fields and all of them are
                // required. Otherwise it gives an id with no fields set.
                if (ExplicitFields.Count > 0 && RequireAllNonDefaultFields)
                {
                    throw new ArgumentException("Missing fields: " + new ToStringWrapper(ExplicitFields));
                }
                return new Dictionary<string, object>();
            }

            IDictionary<string, object> dict = new Dictionary<string, object>();
            string[] myFields = serialized.Split(PARAM_DELIMITER);

            //Attempt to parse abbreviated format serialization if syntactically appropriate
            //(Serialized as one field value, no name-value metacharacters or delimeter metacharacters.)

            if (myFields.Length == 1 && !myFields[0].Contains(NAME_VALUE_DELIMITER.ToString()) && ConfigurationManager.GetSystemSettings().AbbreviatedExternalIdSerializationEnabled) {
                IList<IList<string>> orderedFields = new List<IList<string>>();
                orderedFields.Add(ExplicitFields);
                orderedFields.Add(RegularDefaultFields);
                orderedFields.Add(LowPriorityDefaultFields);

                // Determine which category of fileds we're dealing with...
                foreach (IList<string> category in orderedFields) {
                    // With more than one field in the first non-empty category, a lone value
                    // cannot be tied to a field.
                    if (category.Count > 1) {
                        throw new ArgumentException("Malformed key-value pair: " + myFields[0] + " (expected \"key" + NAME_VALUE_DELIMITER + "value\")", "serialized");
                    }
                    if (category.Count == 1) {
                        dict.Add(category[0], myFields[0]);
                        return dict;
                    }
                }
                throw new ArgumentException("ExternalId has no fields; cannot deserialize non-empty string.");
            }

            // Else resume non-abbreviated syntax parsing
            foreach (string myField in myFields)
            {
                string[] furtherTokenize = myField.Split(NAME_VALUE_DELIMITER);
                if (furtherTokenize.Length != 2)
                {
                    throw new ArgumentException("Malformed key-value pair: " + myField + " (expected \"key" + NAME_VALUE_DELIMITER + "value\")");
                }
                string field = (furtherTokenize[0]);
                string val = (furtherTokenize[1]);

                if (dict.ContainsKey(field))
                {
                    throw new ArgumentException("Repeated fields in serialized string: " + furtherTokenize[0]);
                }
                dict.Add(field, val);
            }
            return dict;
        }

        /// <gist>
        /// Calls the method of the same name but with a default lenient value of false
        /// </gist>
        public void ParseFromDictionary(IDictionary<string, object> dict) {
            ParseFromDictionary(dict, false);
        }

        /// <summary>
        /// Sets the fields from a dictionary of field names and values.
        /// 
        /// Field names are matched after normalization. Unknown fields are rejected unless lenient,
        /// and all explicit fields are required when RequireAllNonDefaultFields is set.
        /// </summary>
        public virtual void ParseFromDictionary(IDictionary<String, object> dict, bool lenient) {
            // Dictionary values are taken as database values (Latin-decoded for AsciiKey string
            // fields) unless the dictionary came from string parsing and carries FromStringFlag.
            // Parsed strings hold values that were never Latin-encoded.
            bool fromdb_or_metaencoded = true;

            // if dict for deserialization was generated as an implementation detail
            // of parsing serialized string, then it doesn't need to be decoded
            // more than once.
            if (dict.ContainsKey(FromStringFlag)) {
                // The flag is removed before the keys are walked so it is not taken for an unknown
                // field.
                dict.Remove(FromStringFlag);
                fromdb_or_metaencoded = false;
            }

            ICollection<string> fieldsPassedIn = new HashSet<string>();
            foreach (string fieldName in dict.Keys) {
                string normalizedFieldName = ExternalIdFieldsInfo.NormalizeFieldName(fieldName);
                // Keys that differ only before normalization count as duplicates and are rejected.
                if (fieldsPassedIn.Contains(normalizedFieldName)) {
                    throw new ArgumentException("Repeated field in serialized string: " + fieldName);
                }
                fieldsPassedIn.Add(normalizedFieldName);

                if (!NormalizedFields.ContainsKey(normalizedFieldName)) {
                    if (!lenient) {
                        throw new ArgumentException("Field does not exist: " + fieldName);
                    }
                } else {
                    string realFieldName = NormalizedFields[normalizedFieldName];
                    // A null value becomes an empty string, so a non-string field then goes to
                    // Parse with "".
                    SetMyFieldFromString(realFieldName, (dict[fieldName] ?? "").ToString(), fromdb_or_metaencoded);
                }
            }
            // find out if we failed to set every explicitly-set field
            {
                IList<string> missingFields = new List<string>();
                foreach (string fieldName in ExplicitFields) {
                    if (!fieldsPassedIn.Contains(ExternalIdFieldsInfo.NormalizeFieldName(fieldName))) {
                        missingFields.Add(fieldName);
                    }
                }
                // Only explicit fields are required. Defaultable fields that are missing keep
                // their current values.
                if (RequireAllNonDefaultFields && missingFields.Count > 0) {
                    throw new ArgumentException("Missing fields: " + new ToStringWrapper(missingFields));
                }
            }
        }
        protected virtual bool RequireAllNonDefaultFields {
            get { return true; }
        }

        #endregion

        #region Query creation calculcation
        public String BuildWhereClause(string tableid, IList excludes) {

            System.Text.StringBuilder ret = new System.Text.StringBuilder(" ");

            foreach (String field in AllFields) {
                if (!excludes.Contains(field)) {
                    string underscorefield = CommonFunctions.CamelCaseToUnderscores(field);
                    ret.Append(tableid).Append(".").Append(underscorefield).Append("=").Append("@").Append(underscorefield).Append(" AND ");
                }
            }



            //lop off last " and "
            ret = ret.Remove(ret.Length - 5, 5);

            return ret.ToString();
        }

        public String BuildWhereClause(string tableid) {
            return BuildWhereClause(tableid, new ArrayList());
        }

        public String BuildJoinClause(String mainTableId, String joinTableId) {
            return BuildJoinClause(mainTableId, joinTableId, new ArrayList());
        }

        public String BuildJoinClause(String mainTableId, String joinTableId, IList excludes) {

            System.Text.StringBuilder ret = new System.Text.StringBuilder();

            foreach (String field in AllFields) {
                if (!excludes.Contains(field)) {
                    string underscorefield = CommonFunctions.CamelCaseToUnderscores(field);
                    ret.Append(mainTableId).Append(".").Append(underscorefield).Append(" = ")
                        .Append(joinTableId).Append(".").Append(underscorefield).Append(" AND "); ;
                }
            }

            //lop off last " and "
            ret = ret.Remove(ret.Length - 5, 5);

            return ret.ToString();

        }

        public String BuildColumnNames(string tableId, IList excludes) {

            System.Text.StringBuilder ret = new System.Text.StringBuilder(" ");
            bool removeComma = false;

            foreach (String field in AllFields) {
                if (!excludes.Contains(field)) {
                    // An empty tableId gives bare column names, for example "course_id" rather
                    // than "t.course_id".
                    if (tableId != string.Empty)
                    {
                        ret.Append(tableId).Append(".");
                    }

                    ret.Append(CommonFunctions.CamelCaseToUnderscores(field)).Append(", ");
                    removeComma = true;
                }
            }

            // Removes the last ", " only when a column was added, so excluding every field gives a
            // single space.
            if (removeComma) {
                //lop off last ", "
                ret = ret.Remove(ret.Length - 2, 2);
            }

            return ret.ToString();
        }

        public String BuildColumnNames() {
            return BuildColumnNames(string.Empty, new ArrayList());
        }

        public String BuildColumnNames(string tableId) {
            return BuildColumnNames(tableId, new ArrayList());
        }

        public String BuildColumnNames(IList excludes) {
            return BuildColumnNames(string.Empty, excludes);
        }

        public String BuildRowValues(IList excludes) {

            System.Text.StringBuilder ret = new System.Text.StringBuilder(" ");
            bool removeComma = false;

            foreach (String field in AllFields) {
                if (!excludes.Contains(field)) {
                    ret.Append("@").Append(CommonFunctions.CamelCaseToUnderscores(field)).Append(", ");
                    removeComma = true;
                }
            }

            if (removeComma) {
                //lop off last ", "
                ret = ret.Remove(ret.Length - 2, 2);
            }

            return ret.ToString();
        }

        public String BuildRowValues() {
            return BuildRowValues(new ArrayList());
        }

        public ArrayList BuildSPParams() {
            return BuildSPParams(new ArrayList());
        }

        public ArrayList BuildSPParams(IList excludes) {

            ArrayList spParams = new ArrayList();

            foreach (String field in AllFields) {
                if (!excludes.Contains(field)) {
                    FieldInfo fieldInfo = GetType().GetField(field);
                    // AsciiKey fields are sent Latin-encoded as VARCHAR. SetMyFieldFromString
                    // decodes them when the values come back from the database.
                    if (IsAsciiKey(fieldInfo)) {
                        //Don't use foreign language, db can't handle it
                        string val = (string)fieldInfo.GetValue(this);
                        val = CommonFunctions.EncodeToLatinCharSet(val);
                        spParams.Add(new SPParam("@" + CommonFunctions.CamelCaseToUnderscores(field), val, SPParamType.VARCHAR));
                    } else {
                        spParams.Add(new SPParam("@" + CommonFunctions.CamelCaseToUnderscores(field), fieldInfo.GetValue(this)));
                    }
                }
            }
            return spParams;
        }

        /// <summary> Replaces metacharacters with non-metacharacters and metacharacters
        /// 		   with multiple character codes</summary>
        public string EncodeField(string id) {

            // "_" is encoded first so the "_pi" and "_ex" codes cannot be mistaken for text that
            // already held them. For example, "a|b_c" becomes "a_pib_unc". Decoding undoes the
            // steps in reverse order.
            return id.Replace("_", "_un").
                Replace(NAME_VALUE_DELIMITER.ToString(), NAME_VALUE_DELIMITER_REPLACEMENT).
                Replace(PARAM_DELIMITER.ToString(), PARAM_DELIMITER_REPLACEMENT);
        }

        public string DecodeField(string id) {
            return id.Replace(NAME_VALUE_DELIMITER_REPLACEMENT, NAME_VALUE_DELIMITER.ToString()).
            Replace(PARAM_DELIMITER_REPLACEMENT, PARAM_DELIMITER.ToString()).
            Replace("_un", "_");
        }

        private bool IsAsciiKey(FieldInfo fi) {
            Object[] attrs = fi.GetCustomAttributes(typeof(AsciiKey), true);
            return attrs.Length > 0; 
        }
        #endregion

        #region General public methods

        /// <gist>
        /// Reflective helper function. Returns the values of the public fields carrying the given attribute
        /// </gist>
        public ArrayList GetAttributedValues(Type attr) {
            ArrayList ret = new ArrayList();
            foreach (FieldInfo fi in GetType().GetFields()) {
                if (fi.GetCustomAttributes(attr, true).Length != 0) {
                    ret.Add(fi.GetValue(this));
                }
            }

            return ret;
        }

        /// <gist>
        /// Determines if the Id can be assigned from another Id, i.e. if all the fields that don't have default values are available
        /// in the other Id.
        /// </gist>
        public bool IsAssignableFrom(ExternalId fromValue) {
            foreach (string field in AllFields) {
                // Fields that are not defaultable must exist in the source, matched by name only.
                // Types are not compared.
                if (!AllDefaultableFields.Contains(field) && !fromValue.AllFields.Contains(field)) {
                    return false;
                }
            }
            return true;
        }

        /// <gist> Assigns fields from the target ExternalId instance to the calling instance. willn't necesarily result in the exact same id, since fields that exist in
        /// the calling instance object but not the target instance, are left as-in in the calling instance object
        /// </gist>
        public void AssignFrom(ExternalId fromValue) {
            foreach (string field in AllFields) {
                if (fromValue.AllFields.Contains(field)) {
                    // Each value is copied by name, so a shared field must have the same type on
                    // both ids.
                    GetType().GetField(field).SetValue(this, fromValue.GetType().GetField(field).GetValue(fromValue));
                }
            }
        }

        /// <gist>
        /// If the fields shared by two external ids have different values, this method throws an error
        /// </gist>
        public void AssertSharedKeySafety(ExternalId otherValue) {
            if (otherValue == null) {
                // A null other id has no shared fields to conflict with.
                return;
            }
            IList<string> allFields = AllFields;
            IList<string> otherFields = otherValue.AllFields;
            foreach (string field in allFields) {
                if (otherFields.Contains(field)) {
                    Object myValue = GetType().GetField(field).GetValue(this);
                    Object otherValueField = otherValue.GetType().GetField(field).GetValue(otherValue);
                    // Throws a NullReferenceException when this id holds null in a shared field.
                    if (!myValue.Equals(otherValueField)) {
                        throw new ScormContentPlayerApplicationException("External IDs share fields with non-matching values: " + this + " " + otherValue);
                    }
                }
            }
        }

        public virtual ExternalId Clone() {
            // Needs a public parameterless constructor on the concrete type. Because both sides
            // list the same fields, every field is copied.
            ExternalId ret = (ExternalId)Activator.CreateInstance(GetType());
            ret.AssignFrom(this);
            return ret;
        }

        private bool EqualityHelper(Object obj, bool includeDefaultFields) {
            if (obj == null) {
                return false;
            }
            Type thisType = GetType();
            Type objType = obj.GetType();

            // Ids of different concrete types are never equal, even when their field values match.
            if (thisType != objType) {
                return false;
            }

            foreach (string field in AllFields) {
                // EqualsIgnoreDefaults compares only fields that are not defaultable.
                if (includeDefaultFields || !AllDefaultableFields.Contains(field)) {
                    FieldInfo fi = thisType.GetField(field);
                    if (!fi.GetValue(this).Equals(fi.GetValue(obj))) {
                        return false;
                    }
                }
            }
            return true;
        }
        
        /// <gist> Overridden to compare field values instead of references </gist>
        public override bool Equals(Object obj) {
            return EqualityHelper(obj, true);
        }

        public override int GetHashCode() {
            Type thisType = GetType();
            int hashcode = CommonFunctions.GenerateHashCode(thisType);
            // Hashes all fields, matching Equals, which compares them all. EqualsIgnoreDefaults
            // has no matching hash.
            foreach (string field in AllFields) {
                FieldInfo fi = thisType.GetField(field);
                hashcode = CommonFunctions.AddToHashCode(hashcode, fi.GetValue(this));
            }
            return hashcode;
        }

        public virtual bool EqualsIgnoreDefaults(Object obj) {
            return EqualityHelper(obj, false);
        }

        /// <gist>
        /// Writes the unencrypted serialized instance of the external id, redacted for logging.
        /// </gist>
        public override string ToString() {
            string typeName;
            if (this is ExternalRegistrationId) {
                typeName = "ExternalRegistrationId";
            } else if (this is ExternalPackageId) {
                typeName = "ExternalPackageId";
            } else if (this is ExternalConfiguration) {
                typeName = "ExternalConfiguration";
            } else {
                throw new NotImplementedException("Unknown subclass");
            }

            // The id is written without encryption, so the redactor sees the plain fields.
            return LogRedactor.Redact(PersistToString(false), typeName);
        }

        #endregion 
    }
}
