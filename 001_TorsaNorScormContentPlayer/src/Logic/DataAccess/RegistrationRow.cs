/*
 * Read-only view over one registration database row. Each property reads its named column on
 * demand with no caching. Date columns come back wrapped in NullableDateTime, and the runtime data
 * column holds a compressed blob that is uncompressed to text on each read.
 */
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    public class RegistrationRow
    {
        /// <summary>
        /// Column names read by the properties below.
        /// </summary>
        private const string runtimeDataColumn = "runtime_data";
        private const string suspendedActivityIdColumn = "suspended_activity_id";
        private const string scormPackageIdColumn = "scorm_package_id";
        private const string updatedUtcColumn = "update_dt_utc";
        private const string updatedDtColumn = "update_dt";
	    private const string createdUtcColumn = "create_dt_utc";
		private const string firstAccessUtcColumn = "firstaccess_dt_utc";
        private const string completedUtcColumn = "completed_dt_utc";


        public RegistrationRow(DbRow row)
        {
            Row = row;
        }

        public DbRow Row { get; private set; }
        
        //In case you just need to get info that's *in* the runtime data without having to do the whole runtime data package.
        public static string GetClobbedRuntimeDataFromRow(DbRow row)
        {
            // A null blob gives null; otherwise the bytes are uncompressed to text by
            // SqlUtilities.UncompressBlobToText.
            byte[] clobbedRuntimeDataBlob = row.GetNullableBytes(runtimeDataColumn);
            string clobbedRuntimeData = null;
            if(clobbedRuntimeDataBlob != null) 
            {
		        clobbedRuntimeData = SqlUtilities.UncompressBlobToText(clobbedRuntimeDataBlob);
            }
		    return clobbedRuntimeData;  
        }

        public string ScormPackageId
        {
            get { return Row.GetNullableString(scormPackageIdColumn); }
        }

        /// <summary>
        /// Uncompresses the blob again on every read, so a caller needing the text more than once
        /// should keep the result.
        /// </summary>
        public string ClobbedRuntimeData 
        {
            get { return GetClobbedRuntimeDataFromRow(Row); }
        }

        public string SuspendedActivityId
        {
            get { return Row.GetNullableString(suspendedActivityIdColumn); }
        }

        public NullableDateTime UpdatedUtc
        {
            // Reads update_dt_utc; Updated below reads the separate update_dt column.
            get { return NullableDateTime.Build(Row.GetNullableDateTime(updatedUtcColumn)); }
        }

        public NullableDateTime CreatedUtc
        {
            get { return NullableDateTime.Build(Row.GetNullableDateTime(createdUtcColumn)); }
        }

        public NullableDateTime FirstAccessUtc
        {
            get { return NullableDateTime.Build(Row.GetNullableDateTime(firstAccessUtcColumn)); }
        }

        public NullableDateTime CompletedUtc
        {
            get { return NullableDateTime.Build(Row.GetNullableDateTime(completedUtcColumn)); }
        }

        /// <summary>
        /// Reads update_dt, not the _utc column used by UpdatedUtc, so the two properties can
        /// differ for the same row.
        /// </summary>
        public NullableDateTime Updated
        {
            get { return NullableDateTime.Build(Row.GetNullableDateTime(updatedDtColumn)); }
        }

    }
}
