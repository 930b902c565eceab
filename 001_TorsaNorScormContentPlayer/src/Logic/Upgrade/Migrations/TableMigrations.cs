using System;
using System.Collections.Generic;
using System.Linq;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations {
    /// <summary>
    /// Builds target rows for one table. Columns are taken in the table's column order, using a
    /// registered migration where one exists and otherwise the same-named source value.
    /// </summary>
    public class TableMigrations {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(TableMigrations));

        private readonly IDictionary<string, ColumnMigration> columnMigrations = new Dictionary<string, ColumnMigration>( StringComparer.OrdinalIgnoreCase );

        public TableMigrations( TableInfo table, bool deferred ) {
            if( table == null ) {
                throw new ArgumentNullException( "table" );
            }
            Table = table;
            Deferred = deferred;
        }

        public TableInfo Table { get; private set; }
        public bool Deferred { get; private set; }

        public void RegisterMigration( string toColumn, ColumnMigration columnMigration ) {
            if( columnMigration == null ) {
                throw new ArgumentNullException( "columnMigration" );
            }
            // At most one migration may target each column of the table, and column names are
            // compared case-insensitively.
            if( !Table.HasColumn( toColumn ) ) {
                throw new InvalidOperationException( "Cannot register conversion for non-existent conversion " + toColumn );
            }
            if( columnMigrations.ContainsKey( toColumn ) ) {
                throw new InvalidOperationException( "TableConversions instance already has conversion defined for " + toColumn );
            }

            Logger.DebugFormat("Registered conversion for {0}.{1}: {2}", Table.Name, toColumn, columnMigration);

            columnMigrations.Add( toColumn, columnMigration );
        }

        public IList<SPParam> ConvertDatabaseRow( DbRow sourceRow ) {
            var row = new List<SPParam>();
            IDictionary<string, object> rowValues = sourceRow.ToIDictionary();
            foreach( var columnName in Table.OrderedColumns.Select( c => c.Name )) {
                var converted = ConvertColumn( columnName, rowValues );
                // Target columns with no source value and no migration are left out, so the
                // database applies its own default for them.
                if( converted != null ) {
                    row.Add( converted );
                }
            }

            return row;
        }

        private SPParam ConvertColumn( string columnName, IDictionary<string, object> rowValues ) {
            try {
                var column = Table.GetColumn( columnName );
                if( !columnMigrations.ContainsKey( columnName ) ) {
                    if( !rowValues.ContainsKey( columnName ) ) {
                        return null;
                    }
                    object value = rowValues[columnName];
                    // A null in a non-nullable column that has a default is replaced with that
                    // default. A null without a default is passed on as it is.
                    if( value == null && !column.Nullable && !string.IsNullOrEmpty( column.DefaultValue ) ) {
                        value = column.DefaultValueAsObject;
                    }
                    return new UpgradeSPParam( columnName, value, column.ParamType );
                }

                var migration = columnMigrations[columnName];

                // A null in the source column short-circuits to null, and the migration is not run
                // at all.
                if( migration.SkipIfNull && rowValues[migration.FromColumn] == null ) {
                    return new UpgradeSPParam( columnName, null, column.ParamType );
                }

                object newValue = migration.Implementation.Apply( Table.Name, migration.FromColumn, rowValues );

                return new UpgradeSPParam( columnName, newValue, column.ParamType );
            } catch( Exception e ) {
                // The exception is wrapped so the message names the table and column, while the
                // original stays as the inner exception.
                throw new Exception( string.Format( "Exception processing {0}.{1}", Table.Name, columnName ), e );
            }
        }
    }
}
