using System.Collections.Generic;
using System.Data;
using System.IO;

namespace BrasaRa.DataObjects.DBImport
{
    /// <summary>
    /// One kind of data import of the admin data-import wizard (AdminDataImport.aspx): it reads a CSV file into a staging
    /// table, validates each row (insert, update or rejected), writes the rows to its table, and can roll back the rows it
    /// inserted. DataImportBase holds the work; each import class names its table and columns.
    /// </summary>
    public interface DataImportInterface
    {
        string DisplayName { get; }
        string SummaryHtml { get; }
        DataTable StagingData { get; }
        Dictionary<string, ExpectedColumn> ExpectedColumns { get; }
        Dictionary<string, bool> ImportParameters { get; }
        string ImportFilesTempPath { get; set; }
        bool AllowFileUpload { get; }
        bool AllowRollback { get; }
        bool HasErrors { get; }
        int InsertRows { get; }
        int UpdateRows { get; }
        int DeleteRows { get; }
        int ErrorRows { get; }

        void LoadData(Stream csv);
        void LoadData(DataTable stagingData);
        string ValidateRequiredColumnNames();
        void ValidateData();
        void ImportData();
        void Rollback(DataImport dataImport);

        DataRow[] GetErrorRows();
        DataRow[] GetUpdateRows();
        DataRow[] GetInsertRows();
        List<DataImportError> GetErrors();

        string GetValidationCountHtml();
        string GetImportCountHtml();
        string GetSavedImportDetailsHtml(int updatedCount, int insertedCount, int errorCount);
        DataTable GetExportDataTable(bool headersOnly, bool minimalImportOnly);
    }

    /// <summary>A column of an import file, and the table column it goes to.</summary>
    public class ExpectedColumn
    {
        public ExpectedColumn(string name, string dbColumn, System.Type type)
        {
            Name = name;
            DbColumn = dbColumn;
            Type = type;
            IncludeInUpdate = true;
        }

        /// <summary>The header of the column in the file.</summary>
        public string Name { get; private set; }

        /// <summary>The column of the import's table the value goes to.</summary>
        public string DbColumn { get; private set; }

        /// <summary>string, int, decimal, bool or DateTime: the value must read as one.</summary>
        public System.Type Type { get; private set; }

        public bool IsRequired { get; set; }

        /// <summary>Part of the key that finds the row already in the table (the row is then updated).</summary>
        public bool IsKey { get; set; }

        public bool IsHidden { get; set; }

        /// <summary>Always written on update: the wizard does not let it be unticked.</summary>
        public bool ColumnSelectDisabled { get; set; }

        /// <summary>Written when a row is updated (the wizard's column choice).</summary>
        public bool IncludeInUpdate { get; set; }

        /// <summary>
        /// SQL that turns the file's value (parameter @v) into the value stored (e.g. an e-mail into a user's ID); no row
        /// found is an error of the row.
        /// </summary>
        public string LookupSql { get; set; }

        /// <summary>SQL over the import's table (alias t) giving the column's value on export; by default the column itself.</summary>
        public string ExportSql { get; set; }
    }

    /// <summary>An error of one row (and column) of an import, or of a rollback.</summary>
    public class DataImportError
    {
        public int RowNumber { get; set; }
        public string ColumnName { get; set; }
        public string Message { get; set; }
    }
}
