using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade {
    /// <summary>
    /// Decides which rows are left out of the copy. Rows are checked against markers on the source
    /// before conversion and on the converted parameters afterwards.
    /// </summary>
    public static class SkippedRows {

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SkippedRows));

        public const int DoNotCopyThisTenantId = -1;
        /// <summary>
        /// Tenant id -1 means do not copy. The instance and version markers share int.MinValue + 1.
        /// </summary>
        public const int MarkThisRowAsOrphanTenantId = -2;
        public const int DoNotCopyThisInstanceId = int.MinValue + 1;
        public const int DoNotCopyThisVersionId = int.MinValue + 1;

        private interface IRowWrapper {
            bool HasColumn( string columnName );
            int GetInt( string columnName );
            string GetString( string columnName );
        }
        private class DbRowWrapper : IRowWrapper {
            private readonly DbRow row;
            public DbRowWrapper( DbRow row ) {
                this.row = row;
            }

            #region IRowWrapper Members

            public bool HasColumn( string columnName ) {
                // A column whose value is null counts as absent, so markers are checked only on
                // non-null values.
                return !row.IsNull( columnName );
            }

            public int GetInt( string columnName ) {
                return row.GetInt( columnName );
            }

            public string GetString( string columnName ) {
                return row.GetString( columnName );
            }

            #endregion
        }
        /// <summary>
        /// After conversion, a column is present when a parameter with that base name exists,
        /// matched case-insensitively. GetInt throws if it is missing or its value is not a boxed
        /// int.
        /// </summary>
        private class ParamListWrapper : IRowWrapper {
            private readonly IList<SPParam> paramList;
            public ParamListWrapper( IList<SPParam> paramList ) {
                this.paramList = paramList;
            }

            private SPParam FindColumn( string columnName ) {
                foreach( var param in paramList ) {
                    if( string.Equals( param.ParamBaseName, columnName, System.StringComparison.OrdinalIgnoreCase ) ) {
                        return param;
                    }
                }
                return null;
            }
            #region IRowWrapper Members

            public bool HasColumn( string columnName ) {
                return FindColumn( columnName ) != null;
            }

            public int GetInt( string columnName ) {
                return (int)FindColumn( columnName ).ParamValue;
            }

            public string GetString( string columnName ) {
                var param = FindColumn( columnName );
                // A null parameter value is read as an empty string.
                return ( param.ParamValue ?? "" ).ToString();
            }
            #endregion
        }
        
        public static bool ShouldThisRowBeSkippedPreConversions( string tableName, DataHelp.DbRow sourceRow ) {
            var wrappedRow = new DbRowWrapper( sourceRow );

            if( WasThisRowMarkedForSkipping( tableName, wrappedRow ) ) {
                return true;
            }

            // Before conversion, rows whose object_key is a skippable dispatch, or whose item
            // names contain "-targeting-", are also skipped. The post-conversion check looks only
            // at the markers.
            if( wrappedRow.HasColumn( "object_key" ) && ObjectKeyRewriter.IsSkippableLwsOr20141DispatchRow( wrappedRow.GetString( "object_key" ) ) ) {
                LogSkippedRow( tableName, "object_key", wrappedRow );
                return true;
            }
            if( wrappedRow.HasColumn( "sdh_item_name" ) && wrappedRow.GetString( "sdh_item_name" ).Contains( "-targeting-" ) ) {
                LogSkippedRow( tableName, "sdh_item_name", wrappedRow );
                return true;
            }
            if( wrappedRow.HasColumn( "statement_item_name" ) && wrappedRow.GetString( "statement_item_name" ).Contains( "-targeting-" ) ) {
                LogSkippedRow( tableName, "statement_item_name", wrappedRow );
                return true;
            }

            return false;
        }

        public static bool ShouldThisRowBeSkippedPostConversions( string tableName, IList<SPParam> targetRow ) {
            return WasThisRowMarkedForSkipping( tableName, new ParamListWrapper( targetRow ) );
        }

        private static bool WasThisRowMarkedForSkipping( string tableName, IRowWrapper row ) {
            // every table has engine_tenant_id, and we use -1 as "do not copy this"
            if( row.HasColumn( "engine_tenant_id" ) && row.GetInt( "engine_tenant_id" ) == DoNotCopyThisTenantId ) {
                LogSkippedRow( tableName, "engine_tenant_id", row );
                return true;
            }
            // for additional indexing reasons, version_id is also _not_ null-able, but we use 'min int + 1' as "do not copy this"
            if( string.Equals( tableName, "ScormPackage", System.StringComparison.OrdinalIgnoreCase ) && row.HasColumn( "version_id" ) && row.GetInt( "version_id" ) == DoNotCopyThisVersionId ) {
                LogSkippedRow( tableName, "version_id", "scorm_package_id", row );
                return true;
            }
            // for additional indexing reasons, instance_id is also _not_ null-able, but we use 'min int + 1' as "do not copy this"
            if( string.Equals( tableName, "ScormRegistration", System.StringComparison.OrdinalIgnoreCase ) && row.HasColumn( "instance_id" ) && row.GetInt( "instance_id" ) == DoNotCopyThisInstanceId ) {
                LogSkippedRow( tableName, "instance_id", "scorm_registration_id", row );
                return true;
            }
            return false;
        }

        private static void LogSkippedRow( string tableName, string columnName, IRowWrapper row ) {
            Logger.DebugFormat( "Skipping {0}.{1}: {2}", tableName, columnName, row.GetString( columnName ) );
        }
        private static void LogSkippedRow( string tableName, string columnName, string pkColumn, IRowWrapper row ) {
            Logger.DebugFormat( "Skipping {0}.{1}: {2} [{3}: {4}", tableName, columnName, row.GetString( columnName ), pkColumn, row.GetString( columnName ) );
        }
    }
}
